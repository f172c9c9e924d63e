using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Core.Utility;
using GameCommon.Data;
using UnityEngine;

// The other half of CutSceneGacha: the cut scene's run. It takes the characters of the argument's goods (buying the
// product first when only a product is given, or the CharacterIdList when played without an argument), loads their
// models, sets the machine's look by its type, lets the user pull the lever, then shows one character or the result
// slots of a multiple gacha until the user confirms.
public partial class CutSceneGacha
{
    private const string LeverBoneName = "Lever";

    protected override IEnumerator ProcessCutScene(CutSceneArgument cutSceneArg)
    {
        var arg = cutSceneArg.Data as Argument;

        WaitForUserConfirm = HasUserConfirmed = false;

        List<Goods> goodsList;
        if (arg == null)
        {
            goodsList = (CharacterIdList ?? new int[0]).Select(id => Goods.Character(id)).ToList();
        }
        else
        {
            if (arg.GoodsList == null && arg.ProductId != 0)
            {
                var result = new ShopTaskProcessor.Result();
                yield return StartCoroutine(ShopTaskProcessor.GetGoodsList(arg, result));
                if (result.ResultCode != ResultCode.Ok)
                {
                    // Shown once the cut scene (and its input blocker) is gone.
                    UiMessageBox.ShowMessageBox(result.ResultCode.ToLocaleString(), Nls.Str("오류"));
                    yield break;
                }

                arg.GoodsList = Utility.Shuffle(arg.GoodsList ?? new List<Goods>()).ToList();
            }

            goodsList = arg.GoodsList ?? new List<Goods>();
        }

        var dataList = new List<AcquiredCharacterData>();
        var newCards = new List<int>(G.GetNewlyCollectedCardList());
        var random = new System.Random();
        foreach (var goods in goodsList.Where(g => g.Type == GoodsType.Character).Take(_characterObjects.Count))
        {
            var character = Character.Table.TryGet(goods.Value);
            if (character == null)
            {
                G.Logger.ErrorFormat("could not find character {0}", goods.Value);
                continue;
            }

            var modelArg = new ResourceRequest<SkeletonDataAsset> { Id = goods.Value };
            yield return StartCoroutine(G.ResourceManager.ProcessLoadCharacterFrontModel(modelArg));
            if (gameObject == null)
                yield break;

            // A card first collected by this gacha is new once; played without an argument it is new by chance.
            var isNew = arg != null ? newCards.Remove(character.CardId) : random.Next(2) == 0;
            dataList.Add(new AcquiredCharacterData
            {
                Id = goods.Value,
                PowerLevel = (short)goods.ValueExtra,
                Model = modelArg.Result,
                IsNew = isNew,
            });
        }

        if (dataList.Count == 0)
            yield break;

        var product = arg != null && arg.ProductId != 0 ? ShopProduct.Table.TryGet(arg.ProductId) : null;
        _machineType = arg != null ? arg.MachineType : MachineType;
        if (_machineType == GachaType.None)
            _machineType = GetMachineType(product, dataList.Count > 1);

        SetCamera();
        SetLayout(GetLayoutType(product));
        Accessor.GachaResultPanel.SetActive(false);
        Accessor.PullDownLeverLabel.text = Nls.Str("레버를 당겨주세요!");

        _controlAnimation.Stop();
        _controlAnimation.Play();

        yield return StartCoroutine(ProcessWaitForLeverPulled());

        StartCoroutine(MoveCamera());

        if (IsMultipleTypeMachine())
            yield return StartCoroutine(ProcessShowResultForMultipleGacha(dataList));
        else
            yield return StartCoroutine(ProcessShowResultForSingleGacha(dataList[0]));
    }

    // The lever starts up; pulling it all the way down (OnInputReleased) starts the machine's animation.
    // A machine without a lever bone starts at once.
    private IEnumerator ProcessWaitForLeverPulled()
    {
        if (_machineSpine.Skeleton == null)
            _machineSpine.Load(_machineSpine.DataAsset);

        _machineLeverBone = _machineSpine.Skeleton.FindBone(LeverBoneName);
        if (_machineLeverBone == null)
        {
            _controlAnimation.Stop();
            _controlAnimation.Play(IsMultipleTypeMachine() ? "GachaMultiple" : "GachaSingle");
            yield break;
        }

        _machineLeverBone.Rotation = LevelRotationMax;
        Accessor.GuideArrow.SetActive(true);
        _arrowSpine.PlayAnimation("Idle", true);

        _userInputAvailable = true;
        while (_userInputAvailable)
            yield return null;

        Accessor.GuideArrow.SetActive(false);
    }

    private static GachaType GetMachineType(ShopProduct product, bool multiple)
    {
        var payment = product != null ? product.PaymentOption : ShopProductPaymentOption.Ruby;
        switch (payment)
        {
            case ShopProductPaymentOption.Fame:
                return multiple ? GachaType.FameMultiple : GachaType.FameSingle;
            case ShopProductPaymentOption.Medal:
                return multiple ? GachaType.MedalGachaMulti : GachaType.MedalGachaSingle;
            default:
                return multiple ? GachaType.RubyMultiple : GachaType.RubySingle;
        }
    }

    private LayoutType GetLayoutType(ShopProduct product)
    {
        switch (_machineType)
        {
            case GachaType.FameSingle:
            case GachaType.FameMultiple:
                return LayoutType.Fame;
            case GachaType.MedalGachaSingle:
            case GachaType.MedalGachaMulti:
                return LayoutType.Medal;
            case GachaType.SingleAdd:
            case GachaType.MultiAdd:
                return LayoutType.Ruby;
            default:
                // Ruby and the new gacha machines: a product paid otherwise shows its own look.
                if (product != null && product.PaymentOption == ShopProductPaymentOption.Fame)
                    return LayoutType.Fame;
                if (product != null && product.PaymentOption == ShopProductPaymentOption.Medal)
                    return LayoutType.Medal;
                return LayoutType.Ruby;
        }
    }
}
