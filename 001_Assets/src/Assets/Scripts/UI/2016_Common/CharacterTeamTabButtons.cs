/*
 * Recolours a TabController's tab buttons to match a team type, using a four-colour palette per
 * type: unselected, unselected press, selected and selected press. SetTeamType passes a palette to
 * SetColors. SetColors stores the two press colours, hands the two default colours to the
 * TabController, refreshes its buttons and reapplies hover and pressed colours. Start subscribes
 * ChangeButtonPressColor to TabChanged, so every tab switch reapplies the stored press colours,
 * which stay default(Color) until SetTeamType is first called.
 */
using GameCommon.Model;
using UnityEngine;

public class CharacterTeamTabButtons : MonoBehaviour
{
    public UIButton[] Buttons;
    public TabController TabController;

    // 이전에 하이라이팅 되었던 Color
    private Color _unselectedPress;

    // 지금 현재는 하이라이팅된 상태
    private Color _selectedPress;

    readonly static Color[] _normalColors = new Color[]
    {
        new Color32(50, 170,100, 255), // UnSelected
        new Color32(70, 220,125, 255), // 하이라이트
        new Color32(80, 255,145, 255), // Selected
        new Color32(70, 220,125, 255) // 하이라이트
    };

    readonly static Color[] _endlessColors = new Color[] 
    {
        new Color32( 60,125,175, 255), // UnSelected
        new Color32( 75,175,220, 255), // 하이라이트
        new Color32( 80,190,255, 255), // Selected
        new Color32( 75,175,220, 255) // 하이라이트
    };

    public void Start()
    {
        TabController.TabChanged += ChangeButtonPressColor;
    }

    // Background 하이라이트 되어있지 않을때 UnselectedPress 하이라이트 되어있을 때 SelectedPress 가 국룰
    public void ChangeButtonPressColor( int selectedIndex )
    {
        for ( int i = 0; i < Buttons.Length; i++ )
        {
            // The selected button gets _selectedPress for both hover and pressed, and every other
            // button gets _unselectedPress. An index outside the range leaves all buttons
            // unselected.
            Buttons[i].hover = Buttons[i].pressed = (i == selectedIndex) ? _selectedPress : _unselectedPress;
        }
    }

    public void SetTeamType(UserTeamType teamType)
    {
        // Team types other than Normal and Endless leave the current colours untouched.
        if(teamType == UserTeamType.Normal)
        {
            SetColors(_normalColors);
        }
        else if(teamType == UserTeamType.Endless)
        {
            SetColors(_endlessColors);
        }
        
    }

    private void SetColors(Color[] colors)
    {
        // Palette order matches the parameter order, so each palette needs at least four entries.
        SetColors(colors[0], colors[1], colors[2], colors[3]);
    }

    private void SetColors (Color unselectedDefault, Color unselectedPress, Color selectedDefault, Color selectedPress)
    {
        _unselectedPress = unselectedPress;
        _selectedPress = selectedPress;

        TabController.TabButtonNormalSpriteColor = unselectedDefault; // ## 하이라이트 되어있지 않을 때 색
        TabController.TabButtonSelectedSpriteColor = selectedDefault; //## 하이라이트 되어있을 때 색

        TabController.RefreshAllTabButtonStyle();
        ChangeButtonPressColor( TabController.CurrentTabIndex );
    }
}
