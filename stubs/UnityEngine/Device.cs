// Stand-in for UnityEngine.SystemInfo, SystemLanguage, DeviceType, AndroidJavaClass and AndroidJavaObject
// (Unity is not here): the figures of one fixed phone, and the few Java calls that read its Android id.
using System;

namespace UnityEngine
{
    public enum DeviceType { Unknown, Handheld, Console, Desktop }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
        Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean,
        Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
        Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Every figure is fixed here, while Unity's SystemInfo reads the device the player runs
        /// on.
        /// </summary>
        public static string deviceModel => "Caravan Phone X1";
        public static DeviceType deviceType => DeviceType.Handheld;
        public static string operatingSystem => "Android OS 5.1.1 / API-22";
        public static int systemMemorySize => 2048;
        public static string processorType => "ARMv7 VFPv3 NEON";
        public static int processorCount => 4;
        public static string graphicsDeviceName => "Adreno (TM) 330";
        public static string graphicsDeviceVendor => "Qualcomm";
        public static int graphicsMemorySize => 512;
        public static int maxTextureSize => 4096;
    }

    public class AndroidJavaException : Exception
    {
        public AndroidJavaException(string message) : base(message) { }
    }

    // A Java object of the phone: the UnityPlayer's activity, its ContentResolver, and Settings.Secure.
    public class AndroidJavaObject : IDisposable
    {
        internal const string AndroidId = "5f2e8c41a9d07b36";
        readonly string cls;
        /// <summary>
        /// Only the class name is kept: no Java object is made and an unknown class is not
        /// reported, while Unity throws an AndroidJavaException.
        /// </summary>
        public AndroidJavaObject(string className, params object[] args) { cls = className; }

        static AndroidJavaException Missing(string cls, string member) => new AndroidJavaException("java.lang.NoSuchMethodError: no member " + member + " in " + cls);

        public T GetStatic<T>(string fieldName)
        {
            if (cls == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity")
                return (T)(object)new AndroidJavaObject("com.unity3d.player.UnityPlayerActivity");
            throw Missing(cls, fieldName);
        }

        public T Call<T>(string methodName, params object[] args)
        {
            if (cls == "com.unity3d.player.UnityPlayerActivity" && methodName == "getContentResolver")
                return (T)(object)new AndroidJavaObject("android.content.ContentResolver");
            throw Missing(cls, methodName);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            if (cls == "android.provider.Settings$Secure" && methodName == "getString" && args.Length == 2
                && args[0] is AndroidJavaObject r && r.cls == "android.content.ContentResolver")
                return (T)(object)((string)args[1] == "android_id" ? AndroidId : null);
            throw Missing(cls, methodName);
        }

        /// <summary>
        /// Does nothing here, while Unity releases the Java reference.
        /// </summary>
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
