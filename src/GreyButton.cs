/*
 * Adds visuals to the base button's enable and disable: it shows m_activeGO when enabled and
 * m_inactiveGO when disabled.
 */
using UnityEngine;

public class GreyButton : GUIButton
{
    public GameObject       m_activeGO;
    public GameObject       m_inactiveGO;
    
    public override void EnableButton()
    {
        base.EnableButton();
        m_activeGO.SetActive( true );
        m_inactiveGO.SetActive( false );
    }
    public override void DisableButton()
    {
        base.DisableButton();
        m_activeGO.SetActive( false );
        m_inactiveGO.SetActive( true );
    }
}
