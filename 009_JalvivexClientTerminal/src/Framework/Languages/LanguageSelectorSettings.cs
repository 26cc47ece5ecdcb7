/*
 * Frontend language settings that read values from a backend and fall back to a parent frontend
 * when the backend has no value set. Each setter writes the value to the backend and marks it as
 * present, so from then on the getter returns the local value instead of the inherited one.
 */
using System;
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.ClientTerminal.Framework.Settings;
using Castle.Core;

namespace Jalvivex.ClientTerminal.Framework.Languages
{
    [Interceptor(typeof(Config.Reader.Impl.Inpc.InpcRollbackInterceptor))]
    public abstract class LanguageSelectorSettings : AbstractSettings, ILanguageSelectorSettingsFrontend
    {
        private readonly LanguageSelectorSettingsBackend backend;

        private ILanguageSelectorSettingsFrontend parent;
        public override ISettings Parent
        {
            get
            {
                return base.Parent;
            }
            set
            {
                // A null value also fails this check, so the parent cannot be cleared through this
                // setter. The check runs before the base setter, so a rejected value changes
                // neither stored parent.
                if (!(value is ILanguageSelectorSettingsFrontend))
                {
                    throw new InvalidOperationException("Parent for " + this.GetType().Name + " must implement " + nameof(ILanguageSelectorSettingsFrontend) + " interface.");
                }
                base.Parent = value;
                this.parent = value as ILanguageSelectorSettingsFrontend;
            }
        }

        public LanguageSelectorSettings(LanguageSelectorSettingsBackend backend) : base(backend)
        {
            this.backend = backend;
        }

        public virtual bool LanguageSelected
        {
            get
            {
                if (this.backend.LanguageSelectedHasValue)
                {
                    return this.backend.LanguageSelected;
                }
                // With no local value and no parent, the flag is false.
                return this.parent != null && this.parent.LanguageSelected;
            }
            set
            {
                this.backend.LanguageSelected = value;
                this.backend.LanguageSelectedHasValue = true;
            }
        }

        public virtual Language Language
        {
            get
            {
                if (this.backend.LanguageHasValue)
                {
                    return this.backend.Language;
                }
                if (this.parent != null)
                {
                    return this.parent.Language;
                }
                // Reached only when the backend has no language and no parent is set.
                return Language.Default;
            }
            set
            {
                this.backend.Language = value;
                this.backend.LanguageHasValue = true;
            }
        }
    }
}
