using System;

namespace Core.Utility
{
    // Windows locale ids. The serializer pieces and the client name the same values differently; the
    // other spellings are aliases of the first name of each value (so ToString may give an alias).
    public enum LocaleCode
    {
        None = 0,
        en_US = 1033,
        ko_KR = 1042,
        ja_JP = 1041,
        zh_CN = 2052,
        zh_TW = 1028,
        de_DE = 1031,
        fr_FR = 1036,
        es_ES = 1034,
        ru_RU = 1049,
        th_TH = 1054,

        none = None, Unknown = None, English = None,
        EnUs = en_US, English_US = en_US,
        KoKr = ko_KR, KoKR = ko_KR, Korean = ko_KR,
        JaJp = ja_JP, Japanese = ja_JP,
        zh_Hans_CN = zh_CN, ZhCheans = zh_CN, SimplifiedChinese = zh_CN,
        zh_Hant_TW = zh_TW, ZhChant = zh_TW, TraditionalChinese = zh_TW,
        DeDe = de_DE, German = de_DE,
        FrFr = fr_FR, French = fr_FR,
        EsEs = es_ES, Spanish = es_ES,
        RuRu = ru_RU, Russian = ru_RU,
        ThTh = th_TH, Thai = th_TH,
    }

    public static class LocaleCodeHelper
    {
        // "ko-KR" / "ko_KR" -> ko_KR; unknown -> None.
        public static LocaleCode ToLocaleCode(this string langKey)
        {
            if (string.IsNullOrEmpty(langKey))
                return LocaleCode.None;
            LocaleCode code;
            return Enum.TryParse(langKey.Replace('-', '_'), true, out code) ? code : LocaleCode.None;
        }

        // ko_KR -> "ko-KR"; None -> "". (ToString may give an alias.)
        public static string ToKeyString(this LocaleCode code)
        {
            switch (code)
            {
                case LocaleCode.en_US: return "en-US";
                case LocaleCode.ko_KR: return "ko-KR";
                case LocaleCode.ja_JP: return "ja-JP";
                case LocaleCode.zh_CN: return "zh-CN";
                case LocaleCode.zh_TW: return "zh-TW";
                case LocaleCode.de_DE: return "de-DE";
                case LocaleCode.fr_FR: return "fr-FR";
                case LocaleCode.es_ES: return "es-ES";
                case LocaleCode.ru_RU: return "ru-RU";
                case LocaleCode.th_TH: return "th-TH";
                default: return string.Empty;
            }
        }
    }
}
