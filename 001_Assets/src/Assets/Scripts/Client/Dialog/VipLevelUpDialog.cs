/*
 * Shows the rewards for reaching one VIP level. These are a title, the advantage text, and the
 * gains in group size and group post box size compared with the level below. It then plays the
 * VIP-up spine animation and reveals the bottom area after a two-second wait. The splash is
 * created on first use and reused. OnHide deactivates the splash and the bottom so the next show
 * starts with both hidden.
 */
using System.Collections;
using Core.Utility;

public class VipLevelUpDialog : UiDialog
{
    public class Argument
    {
        public int Level;
    }

    private VipLevelUpAccessor _accessor;
    private TextSpine _vipUpSplash;

    private void Awake()
    {
        _accessor = GetComponent<VipLevelUpAccessor>();
    }

    /// <summary>
    /// The first access instantiates the splash through PrefabInstance and sets its scale to 1.
    /// Later accesses return that same instance, and OnHide also goes through this property.
    /// </summary>
    private TextSpine VipUpSplash
    {
        get
        {
            if (_vipUpSplash == null)
            {
                var go = _accessor.SplashPrefab.GetComponent<PrefabInstance>().GetInstance();
                _vipUpSplash = go.GetComponent<TextSpine>();
                _vipUpSplash.Scale = 1f;
            }
            return _vipUpSplash;
        }
    }

    public override void OnShow(object param)
    {
        var a = (Argument) param;
        StartCoroutine(ProcessShow(a.Level));
    }

    public override void OnHide()
    {
        VipUpSplash.gameObject.SetActive(false);
        _accessor.Bottom.gameObject.SetActive(false);
    }

    protected IEnumerator ProcessShow(int level)
    {
        _accessor.Title.text = Nls.Format("VIP{0} 특별 혜택", level);
        _accessor.Advantage.text = VipExtensions.GetLevelAdvantageText(level);
        // The gain is the base size at this level minus the base size one level lower. For
        // example, base sizes of 10 and 12 show "+2" inside the [+up] tag.
        _accessor.GroupCount.text = Nls.Format("최대 절친 수 {0} 증가",
            string.Format("[+up]{0}[-]",
                GameCommon.Data.GameRule.Data.GetGroupBaseSize(level) - GameCommon.Data.GameRule.Data.GetGroupBaseSize(level - 1)));
        int increaseGiftStorageCount = GameCommon.Data.GameRule.Data.GetGroupPostBoxBaseSize(level) - GameCommon.Data.GameRule.Data.GetGroupPostBoxBaseSize(level - 1);
        // The post box line is hidden unless the gain is above zero.
        _accessor.PostBoxCount.gameObject.SetActive(increaseGiftStorageCount > 0);
        if (increaseGiftStorageCount > 0)
        {
            _accessor.PostBoxCount.text = Nls.Format("절친 선물함 슬롯 {0} 증가",
                string.Format("[+up]{0}[-]",
                    GameCommon.Data.GameRule.Data.GetGroupPostBoxBaseSize(level) - GameCommon.Data.GameRule.Data.GetGroupPostBoxBaseSize(level - 1)));
        }

        yield return StartCoroutine(VipUpSplash.ProcessLoad("MainSpine/ModelVipup"));
        VipUpSplash.gameObject.SetActive(true);
        
        VipUpSplash.Initialize();
        VipUpSplash.Play("Vipup",
            new System.Collections.Generic.Dictionary<string, string>
            {
                {"text1", level.ToString()}
            });

        // The bottom area appears only after this two-second wait on the independent time scale.
        yield return StartCoroutine(CoroutineUtil.WaitForSecondsOnIndependentTimeScale(2f));

        _accessor.Bottom.gameObject.SetActive(true);
    }

}
