/*
 * Exposes one shared CustomModelBuilderContext, a SettingsManager adding no members, through the
 * static Instance property.
 */
using PowersoftSDK.ArmoniaProMan.Common.Settings;

namespace ArmoniaProManager.Plugin.CustomModelBuilder.Context
{
   internal sealed class CustomModelBuilderContext : SettingsManager
    {
        public CustomModelBuilderContext()
        {
        }

        public static CustomModelBuilderContext Instance
        {
            get { return NestedSingleton.singleton; }
        }
        
    
        #region NestedClass
        private class NestedSingleton
        {
            internal static readonly CustomModelBuilderContext singleton;

            /// <summary>
            /// The runtime runs this once, on first read of Instance, so creation is lazy and
            /// thread-safe.
            /// </summary>
            static NestedSingleton()
            {
                singleton = new CustomModelBuilderContext();
            }
        }

        #endregion

    }
}
