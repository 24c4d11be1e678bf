/*
 * Languages given by language code, with a region suffix only on en_US and zh_CN.
 */
namespace GALLANIX.Localization
{
    public enum LanguageTag
    {
        en_US,
        zh_CN,
        sk,
        de,
        fr,
        no,
        sv,
        fi,
        ru,
        cs,
        lv,
        es,
        pt,
        pl,
    }
}
