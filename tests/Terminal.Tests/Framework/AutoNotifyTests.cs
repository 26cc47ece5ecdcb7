/*
 * Compares two proxy creators on a model whose only property is virtual. A list is subscribed to
 * PropertyChanged before two equal sets, and the test counts how many names the list collects.
 */
using System.Collections.Generic;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Xunit;

namespace Terminal.Tests.Framework
{
    public class AutoNotifyTests
    {
        /// <summary>
        /// The model is abstract and Name is virtual, so each creator's proxy can override the
        /// setter to raise the event.
        /// </summary>
        public abstract class Model : AutoNotifyBaseClass
        {
            public virtual string Name { get; set; }
        }

        private static List<string> Changes(Model model)
        {
            var changes = new List<string>();
            model.PropertyChanged += (sender, args) => changes.Add(args.PropertyName);
            return changes;
        }

        [Fact]
        public void ProxyRaisesPropertyChangedOnEverySet()
        {
            var model = AutoNotifyPropertyChangedProxyCreator.Instance.Create<Model>();
            var changes = Changes(model);
            model.Name = "a";
            // Setting the same value again is the step that tells the two creators apart.
            model.Name = "a";
            Assert.Equal(new[] { "Name", "Name" }, changes);
        }

        [Fact]
        public void RealProxyRaisesPropertyChangedOnlyWhenTheValueChanges()
        {
            var model = AutoNotifyPropertyRealChangedProxyCreator.Instance.Create<Model>();
            var changes = Changes(model);
            model.Name = "a";
            model.Name = "a";
            Assert.Equal(new[] { "Name" }, changes);
        }
    }
}
