/*
 * Fills a panel with one row per leader skill. Rows are pooled in Items and cloned from a template
 * only when the list outgrows the pool. Each row shows either a normal-effect label or a harmonic
 * button with its own label. SetLeaderSkills wraps raw skills and hands them to
 * SetLeaderSkillItems, which records each row's skill type so that a harmonic button click can
 * open that type's description dialog. SetDepth only reaches rows already created, so it should
 * follow SetLeaderSkillItems, as LoadingScreen does.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GameCommon.Data;

public class LeaderSkillInfo : MonoBehaviour {
	/// <summary>
	/// Vertical spacing between rows: row i sits at y = -35 * i, so the third row (i = 2) is at
	/// -70.
	/// </summary>
	private const int ItemHeight = 35;

	public LeaderSkillInfoAccessor Accessor;

	/// <summary>
	/// Grows but never shrinks; rows beyond the current list are only deactivated and are reused on
	/// the next call.
	/// </summary>
	public readonly List<LeaderSkillInfoTemplateAccessor> Items = new List<LeaderSkillInfoTemplateAccessor>();
	
	/// <summary>
	/// Kept in row order so a button's bound index maps back to its skill type in the click
	/// handler.
	/// </summary>
	private LeaderSkillType[] _leaderSkillTypes;

	private bool _clickable;

	/// <summary>
	/// Forwarded to the harmonic dialog so it knows the panel is on the cut-scene layer.
	/// </summary>
	private bool _isCutScene;

	public void SetCutSceneLayer()
	{
		_isCutScene = true;

		int layer = LayerMask.NameToLayer("CutSceneUI");
		gameObject.layer = layer;

		// Moves every current child as well, but rows cloned later by NGUITools.AddChild take the
		// container's layer.
		NGUITools.SetChildLayer(gameObject.transform, layer);
	}

	public void SetLeaderSkills(LeaderSkill[] leaderSkills, bool clickable = true)
	{
		if (leaderSkills != null)
		{
			var leaderSkillItems = leaderSkills.Select(p =>
			{
				LeaderSkillItem leaderSkillItem = new LeaderSkillItem();
				leaderSkillItem.LeaderSkill = p;
				// Raw skills carry no awakening, so the factor is zero. The row text is built with
				// showAwakeningFactor false in any case.
				leaderSkillItem.AwakeningFactor = 0f;
				return leaderSkillItem;
			}).ToArray();
			SetLeaderSkillItems(leaderSkillItems, clickable);
		}
		else
		{
			SetLeaderSkillItems(null, clickable);
		}
	}

	public void SetLeaderSkillItems(LeaderSkillItem[] leaderSkillItems, bool clickable = true)
	{
        // Stored rather than applied to the buttons; it is checked only when a click arrives.
        _clickable = clickable;
		
		foreach (LeaderSkillInfoTemplateAccessor item in Items)
		{
			item.gameObject.SetActive(false);
		}

		// Null means no skills and shows the description label instead. An empty array is not
		// null: it hides that label, shows no rows and leaves the container at y = 0.
		if (leaderSkillItems == null)
		{
			Utility.SetLocalPositionY(Accessor.DescLabel.transform, -17.5f);
			Accessor.DescLabel.gameObject.SetActive(true);
			return;
		}
		
		Accessor.DescLabel.gameObject.SetActive(false);

		_leaderSkillTypes = leaderSkillItems.Select(p => p.LeaderSkill.SkillType).ToArray();

		// A lone row is shifted down by -17.5, which is half of ItemHeight; two or more rows start
		// at 0.
		Utility.SetLocalPositionY(Accessor.Items.transform, leaderSkillItems.Length == 1 ? -17.5f : 0f);

		for (int i = 0; i < leaderSkillItems.Length; i++)
		{
			LeaderSkillInfoTemplateAccessor leaderSkillElementAccessor;

			if (i < Items.Count)
			{
				leaderSkillElementAccessor = Items[i];
			}
			else
			{
				GameObject itemGameObject = NGUITools.AddChild(Accessor.Items, Accessor.LeaderSkillInfoTemplate.gameObject);
				leaderSkillElementAccessor = itemGameObject.GetComponent<LeaderSkillInfoTemplateAccessor>();
				Items.Add(leaderSkillElementAccessor);
			}

			// Reused rows are repositioned too, because each row's slot depends only on its index.
			Utility.SetLocalPositionXY(leaderSkillElementAccessor.transform, 0f, i * -ItemHeight);

			LeaderSkillItem leaderSkillItem = leaderSkillItems[i];
			bool isHarmonic = leaderSkillItem.LeaderSkill.IsHarmonicLeaderSkill();
			bool isNormal = leaderSkillItem.LeaderSkill.IsNormalLeaderSkill();
			leaderSkillElementAccessor.NormalLeaderEffect.gameObject.SetActive(isNormal);
			leaderSkillElementAccessor.HarmonicLeaderEffect.gameObject.SetActive(isHarmonic);
			leaderSkillElementAccessor.HarmonicLeaderEffect_ButtonLabel.text = isHarmonic ? leaderSkillItem.LeaderSkill.GetTargetString(withColorSuffix: false) : string.Empty;
			leaderSkillElementAccessor.HarmonicLeaderEffect_DescLabel.text = isHarmonic ? leaderSkillItem.GetTargetEffectString(shortenColorSuffix: true, showAwakeningFactor: false) : string.Empty;
			leaderSkillElementAccessor.NormalLeaderEffect_DescLabel.text = isNormal ? leaderSkillItem.GetTargetEffectString(shortenColorSuffix: true, showAwakeningFactor: false) : string.Empty;

			// The index is rebound on every call, since a pooled row may now hold a different
			// skill. Rows with normal skills also get a binding, but their harmonic button is
			// inactive.
			Utility.BindOnClick(leaderSkillElementAccessor.HarmonicLeaderEffect, OnHarmonicLeaderEffectButtonClick, i);

			leaderSkillElementAccessor.gameObject.SetActive(true);
		}
	}

	public void SetDepth(int depth)
	{
		Accessor.DescLabel.depth = depth;

		foreach (LeaderSkillInfoTemplateAccessor item in Items)
		{
			item.HarmonicLeaderEffect_DescLabel.depth = depth;
			item.HarmonicLeaderEffect_Button.depth = depth;
			item.HarmonicLeaderEffect_ButtonLabel.depth = depth + 1;
			item.NormalLeaderEffect_DescLabel.depth = depth;
		}
	}

	private void OnHarmonicLeaderEffectButtonClick(GameObject go)
	{
        // Also blocks clicks on the loading screen, which passes clickable = false.
        if(!_clickable)
			return;

        int index = Utility.GetBoundParameter<int>(go);
		G.UiManager.ShowModalRoot<HarmonicLeaderSkillDescDialog>(new HarmonicLeaderSkillDescDialog.Argument()
		{
			LeaderSkillType = _leaderSkillTypes[index],
			IsCutScene = _isCutScene,
		}, UiManager.ShowModalOption.BlackCurtain);
	}
}
