/*
 * Plays a rank-up celebration after a region is cleared, then shows that region's rewards. OnShow
 * starts ProcessShow. ProcessShow loads the splash animation, plays the sound and the splash with
 * the new rank, and starts fireworks in parallel. After two seconds it fills in the reward
 * character's details and any ruby or stamina rewards. OnHide hides the panels and destroys the
 * spawned fireworks. The splash object is created once and reused on later shows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GameCommon.Data;
using UnityEngine;
using TemplateTable;
using Core.Utility;

public class RankUpDialog : UiDialog
{
    public PrefabInstance CharacterSlotPrefab;

    public UILabel Character_NameLabel;
    public UILabel Character_AttackPowerLabel;
    public UILabel Character_LeaderSkillLabel;
    public UILabel Character_SkillLabel;
    public GameObject RubyReward;
    public UILabel Ruby_DescriptionLabel;
    public GameObject StaminaReward;
    public UILabel Stamina_DescriptionLabel;
    public GameObject RankUp;
    public UILabel RankUp_ClearLabel;

    public PrefabInstance RankUp_SplashPrefab;

    public GameObject RankUpDetail;

    public UiEffectCamera EffectCamera;
    public ParticleSystem[] RankUpFireworkEffects;

    /// <summary>
    /// Cached splash component, filled lazily by RankUpSplash.
    /// </summary>
    private TextSpine _rankUpSplash;
    private readonly List<ParticleSystem> _fireworkEffects = new List<ParticleSystem>();

    private TextSpine RankUpSplash
    {
        get
        {
            // Instantiates the splash prefab on first access only and fixes its scale at 1.
            if (_rankUpSplash == null)
            {
                var rankUpSplashGameObject = RankUp_SplashPrefab.GetInstance();
                _rankUpSplash = rankUpSplashGameObject.GetComponent<TextSpine>();
                _rankUpSplash.Scale = 1.0f;
            }
            return _rankUpSplash;
        }
    }

    public override void OnShow(object param)
    {
        var argument = (Argument)param;

        StartCoroutine(ProcessShow(argument.Rank, argument.RegionId));
    }

    public override void OnHide()
    {
        RankUp.gameObject.SetActive(false);
        RankUpDetail.gameObject.SetActive(false);

        DestroyFireWorkEffects();
    }

    protected IEnumerator ProcessShow(short rank, int regionId)
    {
        var region = Region.Table[regionId];
        // Casts the table entry for the region's reward id to Character, which throws if that
        // entry is some other type.
        var cd = (Character)Character.Table[region.RewardCid];

        // Waits until the spine data has loaded before the splash is activated and played.
        yield return StartCoroutine(RankUpSplash.ProcessLoad("MainSpine/ModelRankup"));
        RankUpSplash.gameObject.SetActive(true);

        AudioController.Play("RankUp");
        RankUp.gameObject.SetActive(true);
        RankUp_ClearLabel.text = Nls.Format("지역 {0}스테이지를 모두 클리어 하였습니다.", region.OrdinalNumber);

        RankUpSplash.Initialize();
        // The "text1" key feeds the rank number into the Rankup animation.
        RankUpSplash.Play("Rankup", new Dictionary<string, string>
        {
            {"text1", rank.ToString()}
        });

        //  Firework 효과
        StartCoroutine(ProcessFireWork());

        // Fireworks spawn concurrently with this wait, six of them over 1.8 seconds. The
        // two-second pause lets the splash play before the details panel appears.
        yield return new WaitForSeconds(2.0f);

        Character_NameLabel.text = cd.Name;
        Character_AttackPowerLabel.text = cd.DamageBase.ToString();
        // Falls back to the localized "none" text when the character has no leader skill; the
        // active skill line below does the same.
        Character_LeaderSkillLabel.text = cd.LeaderSkills != null ? cd.LeaderSkills.GetTargetEffectString(false, true) : Nls.Str("없음");

        Character_SkillLabel.text = cd.ActiveSkill != null ? cd.ActiveSkill.Name : Nls.Str("없음");

        var characterSlotObj = CharacterSlotPrefab.GetInstance();
        var characterSlot = characterSlotObj.GetComponent<CharacterSlot>();
        characterSlot.CharacterId = cd.Id;

        // Each reward panel is activated only when its amount is positive.
        if (region.RewardRuby > 0)
        {
            RubyReward.SetActive(true);
            Ruby_DescriptionLabel.text = Nls.Format("루비 {0}개 지급", region.RewardRuby);
        }

        if (region.RewardStamina > 0)
        {
            StaminaReward.SetActive(true);
            Stamina_DescriptionLabel.text = Nls.Format("행동력 [+up]{0}[-] 증가", region.RewardStamina);
        }

        RankUpDetail.gameObject.SetActive(true);
    }

    private IEnumerator ProcessFireWork()
    {    
        // Spawns six fireworks 0.3 seconds apart. Each is a randomly chosen prefab placed at a
        // random point within ±1.5 horizontally and ±1 vertically, mapped through the effect
        // camera.
        for (var i = 0; i < 6; i++)
        {
            var fireworkEffect = RankUpFireworkEffects[UnityEngine.Random.Range(0, RankUpFireworkEffects.Length)];
            var effect = Instantiate(fireworkEffect);
              
            effect.transform.position = EffectCamera.GetTranslatedPos(CommonUtil.RandomVector3Range(new Vector3(-1.5f, -1.0f), new Vector3(1.5f, 1.0f)));
            effect.transform.localScale = Vector3.one;
            _fireworkEffects.Add(effect);

            yield return new WaitForSeconds(0.3f);
        }
    }

    private void DestroyFireWorkEffects()
    {
        foreach (var paricle in _fireworkEffects)
        {
            // Unity objects destroyed elsewhere compare equal to null, so they are skipped here.
            if (paricle == null) continue;
            Destroy(paricle.gameObject);
        }
    }

    public class Argument
    {
        public short Rank;
        public int RegionId;
    }
}
