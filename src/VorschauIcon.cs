using UnityEngine;

/// <summary>
/// The preview of the selected player on the timing bar, at the time its path ends: role icon,
/// line colour, label and stick side, set through the IconSetter on it.
/// </summary>
public class VorschauIcon : MonoBehaviour
{
    private Vector3 groesse;
    private bool initialisiert;

    /// <summary>
    /// Run again whenever the GUI was stretched: the icon keeps its shape by countering the GUI's x
    /// scale.
    /// </summary>
    public void Init()
    {
        if (!initialisiert)
        {
            groesse = transform.localScale;
            initialisiert = true;
        }
        transform.localScale = new Vector3(groesse.x / Singleton<CreatorGUI>.Instance.transform.localScale.x, groesse.y, groesse.z);
    }

    public void SetSpieler(Spieler parSpieler)
    {
        IconSetter iconSetter = GetComponent<IconSetter>();
        iconSetter.SetSpielerPosition(parSpieler.GetSpielerPosition());
        iconSetter.SetBlockFarbe(parSpieler.GetBlockIconFarbe());
        iconSetter.SetNummer(parSpieler.GetPlayerIconNummer());
        iconSetter.SetIstRechtshaendler(parSpieler.GetIstRechtshaendler());
    }
}
