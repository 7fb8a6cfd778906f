// Stand-in for SmartLocalization's SmartCultureInfo: one supported culture (code, English and native names, direction).
using System;

namespace SmartLocalization
{
    [Serializable]
    public class SmartCultureInfo
    {
        public string languageCode;
        public string englishName;
        public string nativeName;
        public bool isRightToLeft;

        public SmartCultureInfo() { }

        public SmartCultureInfo(string languageCode, string englishName, string nativeName, bool isRightToLeft)
        {
            this.languageCode = languageCode;
            this.englishName = englishName;
            this.nativeName = nativeName;
            this.isRightToLeft = isRightToLeft;
        }

        public static bool operator ==(SmartCultureInfo a, SmartCultureInfo b)
        {
            if (ReferenceEquals(a, b)) return true;
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) return false;
            return string.Equals(a.languageCode, b.languageCode, StringComparison.OrdinalIgnoreCase);
        }

        public static bool operator !=(SmartCultureInfo a, SmartCultureInfo b) { return !(a == b); }
        public override bool Equals(object obj) { return obj is SmartCultureInfo c && this == c; }
        public override int GetHashCode() { return languageCode == null ? 0 : languageCode.ToLowerInvariant().GetHashCode(); }
        public override string ToString() { return englishName + " - " + nativeName + " (" + languageCode + ")"; }
    }
}
