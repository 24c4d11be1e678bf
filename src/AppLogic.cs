/*
 * Picks the input mode for the running platform when the object loads and chooses a font for the
 * creator screens based on the selected language. Awake sets the tablet-or-phone flag and tells
 * InputHandler which of keyboard, mouse and touch to listen to. InitCreatorFont chooses the
 * default font or one built from operating-system fonts, then applies it to this object and its
 * children. GetCreatorFont then hands out that font to other code.
 */
using GALLANIX.Localization;
using UnityEngine;

public class AppLogic : Singleton<AppLogic> 
{
    public Font DefaultFont;
    private Font creatorFont;
    private bool creatorFontSet = false;
    private bool tabletOrPhoneBuild = true;
    /// <summary>
    /// GetDataModelVersionNumber returns this value unchanged, and no code here ever assigns it.
    /// </summary>
    private readonly short dataModelVersionNumber = 5;

    /// <summary>
    /// Awake runs once when this object loads, so the flag and the InputHandler listeners are in
    /// place from then on.
    /// </summary>
    private void Awake() {
        initPlatformControls();
    }

    /// <summary>
    /// Each branch sets the tablet flag and all three InputHandler listeners. Windows keeps touch
    /// on alongside keyboard and mouse. An unmatched platform logs an error, stays in tablet mode
    /// and enables all three inputs.
    /// </summary>
    private void initPlatformControls()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
            {
                print("Platform iOs or Android");
                tabletOrPhoneBuild = true;
                InputHandler.Instance.SetListenToKeyboard(false);
                InputHandler.Instance.SetListenToMouse(false);
                InputHandler.Instance.SetListenToTouch(true);
            }

        else if (Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor)
            {
                print("Platform OSX");
                tabletOrPhoneBuild = false;
                InputHandler.Instance.SetListenToKeyboard(true);
                InputHandler.Instance.SetListenToMouse(true);
                InputHandler.Instance.SetListenToTouch(false);
            }

        else if (Application.platform == RuntimePlatform.WindowsEditor || 
            Application.platform == RuntimePlatform.WindowsPlayer ||
            Application.platform == RuntimePlatform.WSAPlayerX64 ||
            Application.platform == RuntimePlatform.WSAPlayerX86)
            {
                print("Platform Windows");
                tabletOrPhoneBuild = false;
                InputHandler.Instance.SetListenToKeyboard(true);
                InputHandler.Instance.SetListenToMouse(true);
                InputHandler.Instance.SetListenToTouch(true);
            }

        else
        {
            // For any other platform..
            Debug.LogError(Application.platform.ToString() + " <- Achtung, diese Platform wurde nicht berücksichtigt");
            tabletOrPhoneBuild = true;
            InputHandler.Instance.SetListenToKeyboard(true);
            InputHandler.Instance.SetListenToMouse(true);
            InputHandler.Instance.SetListenToTouch(true);
        }

    }

    public void InitCreatorFont(LanguageTag par)
    {
        // The flag is set before the switch, so every call marks the font as set, whatever the
        // language turns out to be.
        creatorFontSet = true;
        switch (par)
        {
            case LanguageTag.en_US:
            case LanguageTag.sk:
            case LanguageTag.de:
            case LanguageTag.fr:
            case LanguageTag.no:
            case LanguageTag.sv:
            case LanguageTag.fi:
            case LanguageTag.cs:
            case LanguageTag.lv:
            case LanguageTag.es:
            case LanguageTag.pt:
            case LanguageTag.pl:
                // apply default font
                if (DefaultFont != null)
                {
                    // If DefaultFont is null, creatorFont keeps its previous value, which is null
                    // on a first call.
                    creatorFont = DefaultFont;
                    creatorFontSet = true;
                }
                else
                {
                    Debug.LogError($"Default font is not set!");
                }
                break;
            // load custom font:
            case LanguageTag.zh_CN:
            case LanguageTag.ru:
                // Unity builds a dynamic font from the first of these operating-system font names
                // it can find, at size 1.
                creatorFont = Font.CreateDynamicFontFromOSFont(new string[] {
                        "Noto Sans CJK SC",
                        "PingFang HK",
                        "Droid Sans Fallback"
                    }, 1);

                break;
            default:
                // On this path creatorFont is not changed, but the flag is still true.
                Debug.Log("Language font not defined for Test creator");
                break;
        }

        // Because the flag is always true at this point, every call applies creatorFont to this
        // transform and its children.
        if(creatorFontSet)
        {
            FontSetter fs = new FontSetter();
            fs.LoadFontOnThisAndItsChildren(creatorFont, this.transform, false);
        }
    }

    /// <summary>
    /// Return if the app should be in tablet/phone mode, where no mouse or keyboard exists
    /// </summary>
    /// <returns>True - if the app is running on ios or android device or on an unhandled platform; False on OSX and Windows platforms</returns>
    public bool GetTabletOrPhoneBuild()
    {
        return tabletOrPhoneBuild;
    }

    public short GetDataModelVersionNumber()
    {
        return dataModelVersionNumber;
    }

    public Font GetCreatorFont()
    {
        // Null is returned, with an error logged, only until InitCreatorFont has been called once.
        if(creatorFontSet)
        {
            return creatorFont;
        }
        else
        {
            Debug.LogError("ERROR: Font was not set yet");
            return null;
        }
    }
}
