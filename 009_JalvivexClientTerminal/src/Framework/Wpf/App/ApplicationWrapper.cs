/*
 * Loads a compiled BAML resource into an already constructed object, reaching non-public WPF and
 * packaging members through delegates bound by reflection. LoadComponent resolves the relative
 * locator against the pack application base URI. If WPF reports an outer BAML load, it hands off
 * to Application.LoadComponent; otherwise it opens the package part itself. It parses only when
 * the part has the BAML content type and its stream comes from the component type's assembly.
 */
namespace Jalvivex.ClientTerminal.Framework.Wpf.App
{
    using System;
    using System.IO;
    using System.IO.Packaging;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Markup;
    using System.Windows.Navigation;

    using Jalvivex.ClientApi.CodeGeneration;

    public static class ApplicationWrapper
    {
        private static readonly Type type = typeof(Application);
        private const BindingFlags StaticNonPublic = BindingFlags.Static | BindingFlags.NonPublic;
        private const BindingFlags InstanceNonPublic = BindingFlags.Instance | BindingFlags.NonPublic;

        /// <summary>
        /// These delegates are bound during class initialization; if a named private member is
        /// missing, CreateDelegate gets null and the first use of ApplicationWrapper fails with a
        /// TypeInitializationException.
        /// </summary>
        private static readonly Func<Uri, bool> IsComponentBeingLoadedFromOuterLoadBaml =
            (Func<Uri, bool>)
            Delegate.CreateDelegate(typeof(Func<Uri, bool>), type.GetMethod("IsComponentBeingLoadedFromOuterLoadBaml", StaticNonPublic));

        private static readonly Func<Uri, Package> GetResourcePackage = (Func<Uri, Package>)Delegate.CreateDelegate(typeof(Func<Uri, Package>), type.GetMethod("GetResourcePackage", StaticNonPublic));

        [System.Security.SecurityCritical]
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            if (component == null)
            {
                throw new ArgumentNullException("component");
            }

            if (resourceLocator == null)
            {
                throw new ArgumentNullException("resourceLocator");
            }

            if (resourceLocator.OriginalString == null)
            {
                throw new ArgumentException("Property resourceLocator.OriginalString is null", "resourceLocator");
            }

            if (resourceLocator.IsAbsoluteUri)
            {
                throw new ArgumentException("Absolute URI not allowed.", "resourceLocator");
            }

            // The absolute URI also becomes the parser's BaseUri, so relative references inside
            // the BAML resolve against the resource's own location.
            Uri uri = new Uri(BaseUriHelper.PackAppBaseUri, resourceLocator);

            ParserContext parserContext = new ParserContext();
            parserContext.BaseUri = uri;

            // Passed to LoadBaml as its closeStream argument; it is true on every path that
            // reaches that call, so this method never closes the stream itself.
            bool bamlBeingLoaded = true;

            Stream stream = null;
            // When this URI is already being loaded by an outer LoadBaml call, the public
            // Application.LoadComponent takes the original relative locator and nothing below
            // runs.
            if (IsComponentBeingLoadedFromOuterLoadBaml(uri))
            {
                Application.LoadComponent(component, resourceLocator);
                return;
            }
            else
            {
                // The part's content type string is parsed into an internal ContentType object so
                // it can be compared with the BAML MIME value.
                PackagePart part = GetResourceOrContentPart(resourceLocator);


                object ct = ContentTypeWrapper.Create(part.ContentType);
                // The stream is opened under a lock on the part object, serializing it with other
                // code that locks the same part.
                lock (part)
                {
                    stream = part.GetStream();
                }

                bamlBeingLoaded = true;

                // Any part whose content type does not match the BAML MIME type in type and
                // subtype raises a generic Exception naming that type.
                if (!ContentTypeWrapper.AreTypeAndSubTypeEqual(MimeTypeMapper.BamlMime, ct))
                {
                    throw new Exception(string.Format("ContentTypeNotSupported {0}", ct));
                }
            }

            // The stream must implement WPF's internal IStreamInfo and report the same assembly as
            // the component's runtime type; otherwise nothing is parsed and an Exception is
            // thrown.
            if (!StreamInfoWrapper.IsIStreamInfo(stream) || StreamInfoWrapper.GetAssembly(stream) != component.GetType().Assembly)
            {
                throw new Exception(string.Format("UriNotMatchWithRootType {0} {1}", component.GetType(), resourceLocator));
            }

            // Load the BAML
            XamlReader.LoadBaml(stream, parserContext, component, bamlBeingLoaded);
        }

        /// <summary>
        /// Resolves the URI against the pack application base, splits the result into package and
        /// part URIs, and returns the part from that package; GetPart runs under a lock on the
        /// package and throws if no such part exists.
        /// </summary>
        [System.Security.SecurityCritical]
        private static PackagePart GetResourceOrContentPart(Uri uri)
        {
            Uri parentUri = BaseUriHelper.PackAppBaseUri;
            Uri absUri = BindUriHelper.GetResolvedUri(parentUri, uri);
            Uri packageUri;
            Uri partUri;
            PackUriHelper.ValidateAndGetPackUriComponents(absUri, out packageUri, out partUri);

            Package resourcePackage = GetResourcePackage(packageUri);

            lock (resourcePackage)
            {
                return resourcePackage.GetPart(partUri);
            }
        }

        /// <summary>
        /// Exposes WPF's internal IStreamInfo interface, found by name in the assembly that defines
        /// Application, and reads its Assembly property through a getter built by DynamicEmitter.
        /// </summary>
        private static class StreamInfoWrapper
        {
            private static readonly Type type = ApplicationWrapper.type.Assembly.GetType("System.Windows.Markup.IStreamInfo");

            private static readonly PropertyGetterDelegate getAssembly = DynamicEmitter.GetGetterDelegate(type.GetProperty("Assembly"));

            public static bool IsIStreamInfo(object obj)
            {
                return type.IsInstanceOfType(obj);
            }

            public static Assembly GetAssembly(object streamInfo)
            {
                return (Assembly)getAssembly(streamInfo);
            }
        }

        private static class BaseUriHelper
        {
            private static readonly Type type = typeof(System.Windows.Navigation.BaseUriHelper);
            internal static readonly Uri PackAppBaseUri = (Uri)type.GetProperty("PackAppBaseUri", StaticNonPublic).GetValue(null, null);

            internal static readonly Func<Uri, bool> IsPackApplicationUri =
                (Func<Uri, bool>)Delegate.CreateDelegate(typeof(Func<Uri, bool>), type.GetMethod("IsPackApplicationUri", StaticNonPublic));
        }

        /// <summary>
        /// The two-Uri overload of GetResolvedUri is chosen by its parameter types.
        /// </summary>
        private static class BindUriHelper
        {
            private static readonly Type type = ApplicationWrapper.type.Assembly.GetType("MS.Internal.Utility.BindUriHelper");

            internal static readonly Func<Uri, Uri, Uri> GetResolvedUri =
                (Func<Uri, Uri, Uri>)
                Delegate.CreateDelegate(typeof(Func<Uri, Uri, Uri>), type.GetMethod("GetResolvedUri", StaticNonPublic, null, new[] { typeof(Uri), typeof(Uri) }, null));
        }

        /// <summary>
        /// The custom delegate type below is needed because Func cannot declare out parameters.
        /// </summary>
        private static class PackUriHelper
        {
            private static readonly Type type = typeof(System.IO.Packaging.PackUriHelper);

            internal static readonly ValidateAndGetPackUriComponentsDelagate ValidateAndGetPackUriComponents =
                (ValidateAndGetPackUriComponentsDelagate)Delegate.CreateDelegate(typeof(ValidateAndGetPackUriComponentsDelagate), type.GetMethod("ValidateAndGetPackUriComponents", StaticNonPublic));

            internal delegate void ValidateAndGetPackUriComponentsDelagate(Uri packUri, out Uri packageUri, out Uri partUri);
        }

        /// <summary>
        /// Kept as object because the field's type is not public; it is only passed to
        /// ContentTypeWrapper.AreTypeAndSubTypeEqual.
        /// </summary>
        private static class MimeTypeMapper
        {
            private static readonly Type type = typeof(System.Windows.Navigation.BaseUriHelper).Assembly.GetType("MS.Internal.MimeTypeMapper");

            internal static readonly object BamlMime = type.GetField("BamlMime", StaticNonPublic).GetValue(null);
        }

        private static class ContentTypeWrapper
        {
            private static readonly Type type = typeof(Package).Assembly.GetType("MS.Internal.ContentType");

            /// <summary>
            /// Built once by EmitCtor so each Create call invokes the non-public
            /// ContentType(string) constructor through a delegate instead of reflection.
            /// </summary>
            private static Func<string, object> ctorDelegate = EmitCtor();

            private static readonly InstanceMethodDelegate areTypeAndSubTypeEqualDelegate =
                DynamicEmitter.GetMethodDelegate(type.GetMethod("AreTypeAndSubTypeEqual", InstanceNonPublic, null, new[] { type }, null));

            internal static object Create(string contentType)
            {
                return ctorDelegate(contentType);
            }

            internal static bool AreTypeAndSubTypeEqual(object contentType1, object contentType2)
            {
                return (bool)areTypeAndSubTypeEqualDelegate(contentType1, new object[] { contentType2 });
            }

            private static Func<string, object> EmitCtor()
            {
                var argTypes = new[] { typeof(string) };

                var ctor = type.GetConstructor(InstanceNonPublic, null, argTypes, null);

                // Attaching the dynamic method to the constructor's module lets its IL call that
                // module's non-public constructor; it takes a string and returns the new
                // ContentType.
                var method = new System.Reflection.Emit.DynamicMethod(
                    String.Empty,
                    type,
                    argTypes,
                    ctor.DeclaringType.Module);

                var il = method.GetILGenerator();

                il.Emit(System.Reflection.Emit.OpCodes.Ldarg_0); //Load instance arg
                il.Emit(System.Reflection.Emit.OpCodes.Castclass, argTypes[0]); //cast 
                il.Emit(System.Reflection.Emit.OpCodes.Newobj, ctor);
                il.Emit(System.Reflection.Emit.OpCodes.Ret);


                return (Func<string, object>)method.CreateDelegate(typeof(Func<string, object>));
            }
        }

        /// <summary>
        /// Binds the non-public static XamlReader.LoadBaml that LoadComponent calls with stream,
        /// parser context, target object and close flag.
        /// </summary>
        private static class XamlReader
        {
            private static readonly Type type = typeof(System.Windows.Markup.XamlReader);

            private static readonly Func<Stream, ParserContext, object, bool, object> loadBamlDelegate =
                   (Func<Stream, ParserContext, object, bool, object>)Delegate.CreateDelegate(typeof(Func<Stream, ParserContext, object, bool, object>), type.GetMethod("LoadBaml", StaticNonPublic));

            [System.Security.SecurityCritical]
            [System.Security.SecurityTreatAsSafe]
            internal static object LoadBaml(Stream stream, ParserContext parserContext, object parent, bool closeStream)
            {
                return loadBamlDelegate(stream, parserContext, parent, closeStream);
            }
        }
    }
}
