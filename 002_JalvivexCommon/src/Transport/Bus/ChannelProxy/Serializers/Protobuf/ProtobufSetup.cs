/*
 * Sets up protobuf-net's default runtime model once, in its static constructor. It installs
 * surrogates for DateTimeOffset and LocalizedString. It then scans the loaded assemblies for
 * protobuf contracts that derive from another contract, and registers each one as a subtype of its
 * nearest contract base. Do is empty; calling it only forces the static constructor to run. If a
 * derived contract lacks IncludeBaseClassAttribute or reuses an id, setup throws, and callers see
 * a TypeInitializationException.
 */
namespace Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Jalvivex.Common.Utils;

    using ProtoBuf;
    using ProtoBuf.Meta;

    public class ProtobufSetup
    {
        /// <summary>
        /// Maps each subtype id to the first class that claimed it, across all assemblies, so a
        /// repeated id can be rejected with both class names.
        /// </summary>
        private static readonly IDictionary<int, Type> usedDerivedClassIds;

        static ProtobufSetup()
        {
            usedDerivedClassIds = new Dictionary<int, Type>();
            // Passing false skips default member mapping; the surrogate type handles conversion
            // instead.
            RuntimeTypeModel.Default.Add(typeof(DateTimeOffset), false).SetSurrogate(typeof(DateTimeOffsetSurrogate));
            RuntimeTypeModel.Default.Add(typeof(LocalizedString), false).SetSurrogate(typeof(LocalizedStringSurrogate));

            IncludeBaseClasses();
        }

        public static void Do()
        {
        }

        private static void IncludeBaseClasses()
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.IsDynamic)
                {
                    continue;
                }

                // The query is lazy: CheckIncludeBaseClassAttribute runs as the foreach pulls each
                // type. A missing attribute therefore throws partway through the scan, after
                // earlier types have already been added to the model.
                var typesToScan = from type in assembly.GetExportedTypes()
                                  where IsProtoContract(type)
                                  where HasBaseProtoContract(type)
                                  select CheckIncludeBaseClassAttribute(type);

                foreach (var tuple in typesToScan)
                {
                    var type = tuple.Item1;
                    var attribute = tuple.Item2;
                    Type registeredClass;
                    if (usedDerivedClassIds.TryGetValue(attribute.Id, out registeredClass))
                    {
                        throw new InvalidOperationException("Class " + type.Name + " has the same derived class Id (" + attribute.Id + ") as the class " + registeredClass.Name);
                    }

                    usedDerivedClassIds.Add(attribute.Id, type);

                    // The nearest contract base is chosen. For example, with C : B : A where B and
                    // A are both contracts, C becomes a subtype of B, and B's own registration on
                    // A happens when B is scanned.
                    var baseType = ScanBaseTypes(type)
                                    .Where(IsProtoContract)
                                    .FirstOrDefault();

                    if (baseType == null)
                    {
                        throw new InvalidOperationException("Class " + type.Name + " has " + attribute.GetType().Name + " but doesn't have any ProtoContracts among its base classes");
                    }

                    // The attribute id becomes the field number of this subtype within the base
                    // contract.
                    RuntimeTypeModel.Default[baseType].AddSubType(attribute.Id, type);
                }
            }
        }

        private static bool IsProtoContract(Type type)
        {
            return type.GetCustomAttributes(typeof(ProtoContractAttribute), false).Any();
        }

        private static bool HasBaseProtoContract(Type type)
        {
            return ScanBaseTypes(type).Any(IsProtoContract);
        }

        private static bool HasProtoBaseClass(Type type)
        {
            return IsProtoContract(type) && type.GetCustomAttributes(typeof(IncludeBaseClassAttribute), false).Any();
        }

        private static Tuple<Type, IncludeBaseClassAttribute> CheckIncludeBaseClassAttribute(Type type)
        {
            var attribute = GetIncludeAttribute(type);

            if (attribute == null)
            {
                throw new InvalidOperationException("Class " + type.Name + " doesn't have an " + typeof(IncludeBaseClassAttribute).Name + " attached, but has a base class that is a [ProtoContract]");
            }

            return new Tuple<Type, IncludeBaseClassAttribute>(type, attribute);
        }

        private static IncludeBaseClassAttribute GetIncludeAttribute(Type type)
        {
            return type.GetCustomAttributes(typeof(IncludeBaseClassAttribute), false)
                        .Cast<IncludeBaseClassAttribute>()
                        .FirstOrDefault();
        }

        /// <summary>
        /// Yields the base classes from the direct parent up to and including object, but not the
        /// type itself.
        /// </summary>
        private static IEnumerable<Type> ScanBaseTypes(Type type)
        {

            while (type.BaseType != null)
            {
                type = type.BaseType;
                yield return type;
            }
        }
    }
}
