// Stand-in for the maker's WPF library QuareFen.Wpf (not available here): the XAML markup extension that
// gives a localized string by key, {wpf:LStrResource Key}, through the provider that Bootstrapper sets.
using System;
using System.Windows.Markup;

namespace QuareFen.Wpf
{
    [MarkupExtensionReturnType(typeof(string))]
    public class LStrResource : MarkupExtension
    {
        /// <summary>Set once at start-up (Bootstrapper), read by every use in XAML.</summary>
        public static IAppResourcesProvider appResourcesProvider;

        public LStrResource()
        {
        }

        public LStrResource(string key)
        {
            Key = key;
        }

        [ConstructorArgument("key")]
        public string Key { get; set; }

        /// <summary>The string of Key; the key itself when there is no provider or no such string.</summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return appResourcesProvider?.GetString(Key) ?? Key;
        }
    }
}
