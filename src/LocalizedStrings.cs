/*
 * Looks up localized strings in the ElteDor resource set for the current thread's UI culture, and
 * exposes one shared ElteDor instance through an instance property.
 */
using System.Resources;


namespace EvroVo
{
    public class LocalizedStrings
    {
        public LocalizedStrings()
        {
        }


        public Lang.Generic.ElteDor Localizedresources
        {
            get
            {
                return localizedresources;
            }
        }


        public static string GetResourceString(string key)
        {
            if (null != typeof(Lang.Generic.ElteDor).Assembly)
            {
                // A new ResourceManager is built on every call. An unknown key makes GetString
                // return null, while the empty string comes only from the fallback path below.
                ResourceManager rm = new ResourceManager("EvroVo.Lang.Generic.ElteDor", typeof(Lang.Generic.ElteDor).Assembly);
                if (null == rm)
                {
                    DebugUtil.Error("[LocalizedStrings]::GetResourceString ResourceManager is null");
                }
                else
                {
                    System.Globalization.CultureInfo ci = System.Threading.Thread.CurrentThread.CurrentUICulture;

                    return rm.GetString(key, ci);
                }
            }

            return "";
        }


        private static Lang.Generic.ElteDor localizedresources = new Lang.Generic.ElteDor();
    }
}
