#pragma warning disable 1591

namespace Cyvidex.App.Cyvidex_App_XamlTypeInfo
{
    /// <summary>
    /// XamlMetaDataProvider.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2605")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::WinRT.WinRTRuntimeClassNameAttribute("Microsoft.UI.Xaml.Markup.IXamlMetadataProvider")]
    [global::WinRT.WinRTExposedType(typeof(global::WinRT.Cyvidex_AppVtableClasses.Cyvidex_App_Cyvidex_App_XamlTypeInfo_XamlMetaDataProviderWinRTTypeDetails))]
    public sealed class XamlMetaDataProvider : global::Microsoft.UI.Xaml.Markup.IXamlMetadataProvider
    {
        private XamlTypeInfoProvider _provider;

        /// <summary>
        /// Builds the provider only on the first lookup, then returns that same instance to every
        /// later call.
        /// </summary>
        private XamlTypeInfoProvider Provider
        {
            get
            {
                if(_provider is null)
                {
                    _provider = new XamlTypeInfoProvider();
                }
                return _provider;
            }
        }

        /// <summary>
        /// WinRT needs one of two overloads with the same parameter count marked as default, and
        /// this marks the Type-based one.
        /// </summary>
        [global::Windows.Foundation.Metadata.DefaultOverloadAttribute()]
        public global::Microsoft.UI.Xaml.Markup.IXamlType GetXamlType(global::System.Type type)
        {
            return Provider.GetXamlTypeByType(type);
        }

        public global::Microsoft.UI.Xaml.Markup.IXamlType GetXamlType(string fullName)
        {
            return Provider.GetXamlTypeByName(fullName);
        }

        /// <summary>
        /// Returns an empty array rather than null, so callers can iterate the result without a
        /// null check.
        /// </summary>
        public global::Microsoft.UI.Xaml.Markup.XmlnsDefinition[] GetXmlnsDefinitions()
        {
            return new global::Microsoft.UI.Xaml.Markup.XmlnsDefinition[0];
        }
    }
}
