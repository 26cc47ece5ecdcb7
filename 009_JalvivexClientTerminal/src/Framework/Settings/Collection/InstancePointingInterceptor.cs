/*
 * Castle DynamicProxy interceptor that routes every call on a proxy to whichever list member it
 * currently points at. The constructor subscribes to the parent list's InstanceChanged event, and
 * when the replaced instance is the current target, the target moves to the new one, so proxies
 * handed out earlier keep working after a swap. Each intercepted call first rewrites a single T
 * argument of Equals through the list's UnboxRawValue and signals a collection change for property
 * setters. It then redirects the invocation to the current target and proceeds.
 */
using System;
using System.Reflection;
using Jalvivex.ClientTerminal.Part.Settings.Common;
using Castle.DynamicProxy;

namespace Jalvivex.ClientTerminal.Framework.Settings.Collection
{
    public class InstancePointingInterceptor<T> : IInterceptor where T : class, ISettingsBindingListMember
    {
        private const string SetPrefix = "set_";
        private const string EqualsName = "Equals";
        private T target;
        private readonly SettingsBindingList<T> parent;

        public InstancePointingInterceptor(SettingsBindingList<T> parent, T target)
        {
            this.target = target;
            this.parent = parent;
            parent.InstanceChanged += OnParentInstanceChanged;
        }

        /// <summary>
        /// The instance the proxy's calls go to now.
        /// </summary>
        public T Target
        {
            get { return target; }
        }

        private void OnParentInstanceChanged(object sender, InstanceChangedEventArgs<T> args)
        {
            // Replacing other members of the list leaves this proxy untouched; the comparison is
            // by reference, not by Equals.
            if (!ReferenceEquals(args.OldInstance, target))
                return;

            target = args.NewInstance;
        }

        public void Intercept(IInvocation invocation)
        {
            if (invocation.Arguments.Length == 1 && invocation.Method.Name == EqualsName)
            {
                var arg = invocation.Arguments[0] as T;
                if (arg != null)
                {
                    arg = SettingsBindingList<T>.UnboxRawValue(arg);
                    invocation.Arguments[0] = arg;
                }
            }

            if (invocation.Method.Name.StartsWith(SetPrefix))
                parent.SignalCollectionChange();

            var changeTargetInvocation = invocation as IChangeProxyTarget;
            if (changeTargetInvocation != null)
            {
                changeTargetInvocation.ChangeInvocationTarget(target);
            }
            else
            {
                var field = invocation.GetType().GetField("target", BindingFlags.NonPublic | BindingFlags.Instance);
                if (field == null)
                    throw new InvalidOperationException(
                        "There is no target field in the invocation, can't change target.");
                field.SetValue(invocation, target);
            }


            invocation.Proceed();
        }
    }
}
