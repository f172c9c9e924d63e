/*
 * Extension methods on TrackableUserContext that read and change one player's state: missions,
 * shop purchases and prices, currencies, items, soul stones, teams, friends, packed card and
 * stage-grade bits, play counters, posts, VIP level and experience. Grant paths such as GainExp,
 * GainItem and GainShopProduct feed mission progress through UpdateMission, UpdateCharacterMission
 * and UpdateGetCharacterMission, which all funnel into AddMissionProgress. Shop flows are split
 * into a checking phase (CheckBuyCondition, CheckProductQuota, CheckGainPackage, CheckGainGoods,
 * GetProductPrice) and a granting phase (GainShopProduct, GainGoods, GainPost). The grant methods
 * mostly clamp to GameRule limits instead of failing, so callers are expected to run the matching
 * check first. Card, base-card and stage-grade state is bit-packed into long values keyed by a
 * group byte.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Utility;
using GameCommon.Data;

namespace GameCommon.Model
{
    /// <summary>
    /// State extension methods
    /// </summary>
    public static partial class UserExtensions
    {
        /// <summary>
        /// Replace all missions to new state
        /// </summary>
        /// <param name="uc"></param>
        public static void ReplaceAllMissions(this TrackableUserContext uc, short rank = 0)
        {
            // Each period is replaced on its own, so the same rank is applied to Daily, Weekly and
            // Monthly; the Infinitly pass ignores the rank and only adds missing missions while
            // keeping existing progress.
            ReplacePeriodicMissions(uc, MissionPeriodType.Daily, rank);
            ReplacePeriodicMissions(uc, MissionPeriodType.Weekly, rank);
            ReplacePeriodicMissions(uc, MissionPeriodType.Monthly, rank);
            ReplacePeriodicMissions(uc, MissionPeriodType.Infinitly, rank);
        }

        /// <summary>
        /// A rank of 0 means "use the user's current rank", so a caller cannot request rank-0
        /// missions explicitly.
        /// </summary>
        public static void ReplacePeriodicMissions(this TrackableUserContext uc, MissionPeriodType periodType, short rank = 0)
        {
            // 랭크 지정이 없으면 현 유저 레벨 값 사용
            if (rank == 0) rank = uc.User.Rank;

            // For the timed periods the whole set is rebuilt: missions no longer in Mission.Table
            // are removed whatever their period, then every mission of this period is removed and
            // the ones for exactly this rank are recreated with their InitState and zero progress,
            // so earlier progress for that period is lost.
            if (periodType != MissionPeriodType.Infinitly)
            {
                // 삭제 목록
                var removeMissions = uc.Missions.Where(m => Mission.Table.ContainsKey(m.Key) == false || Mission.Table[m.Key].Period == periodType).ToList();

                // 삭제
                foreach (var m in removeMissions)
                    uc.Missions.Remove(m.Key);

                // 추가
                var addMissions = Mission.Table.Values.Where(m => m.RequiredRank == rank && m.Period == periodType && EidHelper.IsTestMission(m.Id) == false);

                // Missions whose RequiredRank differs from the chosen rank are not added, so a
                // rank-3 refresh leaves the user with only rank-3 missions for this period.
                foreach (var m in addMissions)
                {
                    // The indexer overwrites rather than adds, so a duplicate id in the table
                    // cannot throw here.
                    uc.Missions[m.Id] = new UserMission(m.InitState, 0);
                }
            }
            else
            {
                // 잛기전용 미션은 수가 적어 교체보다는 신규 추가 및 정해진 미션 제거 방식으로 동기화를 맞춘다.
                var removeMissions = uc.Missions.Where(m => Mission.Table.ContainsKey(m.Key) == false).ToList();

                // The list is materialised before removal so the dictionary is not changed while
                // the Where is still enumerating it.
                foreach (var m in removeMissions)
                    uc.Missions.Remove(m.Key);

                // Unlike the timed branch there is no rank filter here: every non-test Infinitly
                // mission in the table is a candidate.
                var addMissions = Mission.Table.Values.Where(m => m.Period == periodType && EidHelper.IsTestMission(m.Id) == false);

                foreach (var m in addMissions)
                {
                    // Existing entries are left untouched, which preserves progress and state of
                    // already-held infinite missions across refreshes.
                    if (uc.Missions.ContainsKey(m.Id) == false)
                    {
                        uc.Missions[m.Id] = new UserMission(m.InitState, 0);
                    }
                }
            }
        }

        /// <summary>
        /// Central progress step used by every Update*Mission method: it ignores unknown, non-Open
        /// or already-finished missions, adds the value, and on reaching the goal completes the
        /// mission, opens its follow-up and feeds MissionComplete missions.
        /// </summary>
        public static void AddMissionProgress(this TrackableUserContext uc, int missionId, int value)
        {
            UserMission um;
            // Missions the user does not hold are silently ignored, so callers may pass any id.
            if (uc.Missions.TryGetValue(missionId, out um) == false)
                return;

            if (um.State != MissionState.Open)
                return;

            var mission = Mission.Table[missionId];

            // A mission already at or past its goal gets no more progress even if its state is
            // still Open.
            if (um.Progress >= mission.Goal)
                return;

            // Example: Goal 10, Progress 7, value 2 gives 9 and only the progress is stored; value
            // 5 gives 12, which takes the completion branch and stores exactly Goal 10.
            var progress = um.Progress + value;

            if (progress < mission.Goal)
            {
                // SetProgress returns a value that must be written back; UserMission is replaced,
                // not mutated in place.
                uc.Missions[missionId] = um.SetProgress(progress);
            }
            else
            {
                // Progress is capped at Goal rather than the overshoot, so stored progress never
                // exceeds the goal.
                uc.Missions[missionId] = new UserMission(MissionState.Completed, mission.Goal);

                // A NextMissionId of 0 means there is no chained mission.
                if (mission.NextMissionId != 0)
                {
                    UserMission next;
                    if (uc.Missions.TryGetValue(mission.NextMissionId, out next))
                    {
                        // An existing follow-up is opened only from Locked; if it is already Open
                        // or Completed its state and progress are kept.
                        if (next.State == MissionState.Locked)
                            uc.Missions[mission.NextMissionId] = new UserMission(MissionState.Open, 0);
                    }
                    else
                    {
                        // A follow-up the user does not hold yet is created directly as Open with
                        // zero progress.
                        uc.Missions[mission.NextMissionId] = new UserMission(MissionState.Open, 0);
                    }
                }

                // Completing any non-MissionComplete mission counts toward MissionComplete
                // missions of the same period; that method returns at once for MissionComplete
                // itself, which stops completion chains from recursing.
                UpdateMissionCompleteMission(uc, mission.Type, mission.Period);
            }
        }

        /// <summary>
        /// Generic progress entry point for missions matched only by MissionType, used for example
        /// by GainExp with the number of levels gained.
        /// </summary>
        public static void UpdateMission(this TrackableUserContext uc, MissionType type, int value = 1)
        {
            // Keys of Open missions are snapshotted first because AddMissionProgress writes into
            // uc.Missions; missions it opens during this loop are not in the snapshot and receive
            // no progress from this call.
            var currentMissions = uc.Missions.Where(m => m.Value.State == MissionState.Open).Select(m => m.Key).ToList();

            foreach (var missionId in currentMissions)
            {
                // 미션 상황을 점검해 성공했으면 보상을 추가한다.
                var um = uc.Missions[missionId];
                // Every held mission id is expected to exist in Mission.Table here;
                // ReplacePeriodicMissions removes entries that do not.
                var m = Mission.Table[missionId];

                if (type != m.Type)
                    continue;

                // Duplicates the same check in AddMissionProgress, skipping the call early.
                if (um.Progress >= m.Goal)
                    continue;

                AddMissionProgress(uc, missionId, value);
            }
        }

        /// <summary>
        /// Advances MissionComplete missions whose first parameter names the period of the mission
        /// that just completed; value defaults to one completion.
        /// </summary>
        public static void UpdateMissionCompleteMission(this TrackableUserContext uc, MissionType missionType, MissionPeriodType periodType, int value = 1)
        {
            // Guard against self-counting: completing a MissionComplete mission never advances
            // MissionComplete missions.
            if (missionType == MissionType.MissionComplete) // 자기 자신 재귀 체크 금지
                return;

            // Snapshot of Open keys for the same reason as in UpdateMission.
            var currentMissions = uc.Missions.Where(m => m.Value.State == MissionState.Open).Select(m => m.Key).ToList();

            foreach (var missionId in currentMissions)
            {
                // 미션 상황을 점검해 성공했으면 보상을 추가한다.
                var um = uc.Missions[missionId];
                var m = Mission.Table[missionId];

                if (m.Type != MissionType.MissionComplete)
                    continue;

                if (um.Progress >= m.Goal)
                    continue;

                // Parameters[0] holds the MissionPeriodType as an int, e.g. a mission with
                // Parameters[0] equal to (int)Daily counts only completions of daily missions.
                if (m.Parameters[0] == (int)periodType)
                    AddMissionProgress(uc, missionId, value);
            }
        }

        /// <summary>
        /// Advances missions of the given type whose filters match the character; each of the three
        /// parameters is either 0, meaning "any", or must equal the character's grade, element or
        /// class.
        /// </summary>
        public static void UpdateCharacterMission(this TrackableUserContext uc, MissionType type, Character characterDesc, int value = 1)
        {
            // Snapshot of Open keys, as in UpdateMission.
            var currentMissions = uc.Missions.Where(m => m.Value.State == MissionState.Open).Select(m => m.Key).ToList();

            foreach (var missionId in currentMissions)
            {
                // 미션 상황을 점검해 성공했으면 보상을 추가한다.
                var um = uc.Missions[missionId];
                var m = Mission.Table[missionId];

                if (type != m.Type)
                    continue;

                if (um.Progress >= m.Goal)
                    continue;

                // Example: Parameters {0, (int)element, 0} matches every grade and class but only
                // that element; all three at 0 matches every character.
                if ((m.Parameters[0] == 0 || m.Parameters[0] == characterDesc.Grade) &&     // 조건중에 Grade 파라메터
                    (m.Parameters[1] == 0 || m.Parameters[1] == (int)characterDesc.Element) &&   // 조건중에 Element 파라메터
                    (m.Parameters[2] == 0 || m.Parameters[2] == (int)characterDesc.Class)        // 조건중에 Class 파라메터
                    )
                    AddMissionProgress(uc, missionId, value);
            }
        }

        /// <summary>
        /// 이 유저가 획득한 인게임 캐릭터의 ID = Param1으로 캐릭터를 특정해서 올리는 미션
        /// </summary>
        /// <param name="uc"></param>
        /// <param name="characterId"></param>
        /// <param name="value"></param>
        public static void UpdateGetCharacterMission(this TrackableUserContext uc, int characterId, int value = 1)
        {
            // Snapshot of Open keys, as in UpdateMission.
            var currentMissions = uc.Missions.Where(m => m.Value.State == MissionState.Open).Select(m => m.Key).ToList();

            foreach (var missionId in currentMissions)
            {
                // 미션 상황을 점검해 성공했으면 보상을 추가한다.
                var um = uc.Missions[missionId];
                var m = Mission.Table[missionId];

                if (m.Type != MissionType.GetCharacter)
                    continue;

                if (um.Progress >= m.Goal)
                    continue;

                // Unlike UpdateCharacterMission there is no wildcard: Parameters[0] must equal the
                // character id exactly.
                if (m.Parameters[0] == characterId)
                    AddMissionProgress(uc, missionId, value);
            }
        }

        /// <summary>
        /// 특정 상품을 구매하여 올리는 미션
        /// </summary>
        /// <param name="uc"></param>
        /// <param name="productId"></param>
        /// <param name="value"></param>
        public static void UpdateBuyProductMission(this TrackableUserContext uc, int productId, int value = 1)
        {
            // Snapshot of Open keys, as in UpdateMission.
            var currentMissions = uc.Missions.Where(m => m.Value.State == MissionState.Open).Select(m => m.Key).ToList();

            foreach (var missionId in currentMissions)
            {
                // 미션 상황을 점검해 성공했으면 보상을 추가한다.
                var um = uc.Missions[missionId];
                // Only BuyProduct missions are considered, whatever the other mission types.
                var m = Mission.Table[missionId];

                if (m.Type != MissionType.BuyProduct)
                    continue;

                if (um.Progress >= m.Goal)
                    continue;

                // 상품 Id 체크
                if (m.Parameters == null)
                    continue;

                // Any parameter may name the product, so one mission can list several qualifying
                // product ids.
                if (m.Parameters.Any(p => p == productId))
                    AddMissionProgress(uc, missionId, value);

            }
        }

        /// <summary>
        /// 상점 상품의 보상을 획득
        /// </summary>
        /// <param name="uc"></param>
        /// <param name="product"></param>
        /// <param name="extraValue"></param>
        public static void GainShopProduct(this TrackableUserContext uc, ShopProduct product, int extraValue = 0)
        {
            // 보상 전 상점 구매 시간을 얻고, 최초 구매인지 체크
            var lastBuyTime = uc.GetProductBuyTime(product);
            // The buy time is read before it is overwritten further down; the festival context
            // receives the previous time so it can tell a first order from a repeat.
            var firstOrderRewards = FestivalManager.Instance.ShopProductContext.GetFirstOrderBonusRewards(uc, product.Id, lastBuyTime);
            // Each first-order reward is sent as a post that expires in one year rather than
            // granted directly.
            if (firstOrderRewards != null)
            {
                foreach (var reward in firstOrderRewards)
                {
                    // The post id passed as 0 and default SentTime are filled in by GainPost with
                    // the next post id and the current time.
                    uc.GainPost(new UserPost(0, PostSendReason.FirstOrderBonus, default(DateTime), Clock.ServiceNow.AddYears(1), reward, null, PostCommentType.ShopProduct, product.Id));
                }
            }

            // 월 구매수량 정보 누적
            if (product.PurchaseId > 0)
            {
                // Only products with a monthly quota keep a running count; others record the
                // purchase time with a count of 0.
                if (product.MonthlyQuota > 0)
                {
                    // GetProductBuyCountMonthly returns 0 when no record exists, so the first buy
                    // stores 1.
                    var monthlyCount = uc.GetProductBuyCountMonthly(product);
                    monthlyCount++;
                    // The stored time feeds GetPurchaseElapsedDays, which drives cool-time and
                    // service-day checks.
                    uc.Purchases[product.PurchaseId] = new UserPurchase(Clock.ServiceNow, monthlyCount);
                }
                else
                {
                    uc.Purchases[product.PurchaseId] = new UserPurchase(Clock.ServiceNow, 0);
                }
            }

            // Buy times are keyed by the short data part of the product id, the same key
            // GetProductBuyTime and GetProductBuyCount use.
            var bid = (short)EidHelper.GetData(product.Id);
            // Every product type records its buy time, including those whose switch case does
            // nothing.
            uc.ShopProductBuyTimes[bid] = Clock.ServiceNow;

            // The granted amount depends on VIP level; most cases below use it, but
            // RechargeQuickPlayCount uses product.Value instead.
            int value = product.GetValue(uc.User.VipLevel);
            switch (product.Type)
            {
                case ShopProductType.Ruby:
                    // Purchased rubies go to RubyCash, while rubies from goods go to RubyEvent in
                    // GainGoods; SpendRuby spends cash first.
                    uc.User.RubyCash += value;
                    break;

                case ShopProductType.JackpotKey:
                    // No cap is applied here; CheckBuyCondition rejects the purchase beforehand if
                    // it would exceed JackpotKeyMax.
                    uc.User.JackpotKey += value;
                    break;

                case ShopProductType.RubySubscription:
                    // 상품 패키지 정보에는 첫날 보상이 들어있다.
                    uc.User.UserFlag |= UserFlag.RubySubscriptionReward;

                    // The package items, granted immediately through GainGoods, are the
                    // subscription's first-day reward.
                    foreach (var item in product.PackageItems)
                    {
                        uc.GainGoods(item);
                    }

                    break;

                case ShopProductType.NpcUpgrade:
                    // FirstOrDefault yields 0 when the user has no un-upgraded NPC friend, and 0
                    // skips the swap.
                    var npcUid = uc.Friends.Keys.FirstOrDefault(uid => Npc.IsNpcUid(uid) && !Npc.IsNpcUpgradedUid(uid));
                    if (npcUid != 0)
                    {
                        uc.Friends.Remove(npcUid);
                        // The NPC entry is replaced under its upgraded uid with a fresh
                        // UserFriend, so state held on the old entry is not carried over.
                        uc.Friends.Add(Npc.GetNpcUpgradeUid(npcUid), new UserFriend(new DateTime(2000, 1, 1), 0, Clock.ServiceNow, 0));
                    }

                    // The friends are copied with ToList before entries are reassigned inside the
                    // loop; every friend's coplay cool time is reset, not only the upgraded NPC's.
                    foreach (var kp in uc.Friends.ToList())
                    {
                        uc.Friends[kp.Key] = kp.Value.SetCoplayCoolTime(0);
                    }

                    break;

                case ShopProductType.QuickPlayBonus:
                    // 퀵플레이 보상은 일급이라 사실 처리할 부분이 없음. 구매에 대한 내역 정보도 설정에서 구매행위 여부만 보고 결정 하는 방식으로 변경.
                    // uc.ShopProductBuyTimes[bid] 가 날짜 체크하는 코드부분이 없는 상황이라 환경에 악영향은 없다. 
                    break;

                // Only a bit in GrowPackageRewardProgress is set; CheckBuyCondition blocks a
                // second purchase once any bit is non-zero.
                case ShopProductType.GrowPackage:
                    // 지금은 조건 확인시 방식이니 보상을 받았다는 정보만 저장.
                    uc.User.GrowPackageRewardProgress |= (short)GrowPackageClearCondition.Purchased;
                    break;

                case ShopProductType.Package:
                    // Items that ShouldUseGainPost reports true for are mailed, others are granted
                    // immediately.
                    foreach (var item in product.PackageItems)
                    {
                        if (item.ShouldUseGainPost())
                            uc.GainPost(new UserPost(0, PostSendReason.FirstOrderBonus, default(DateTime), Clock.ServiceNow.AddYears(1), item, null, PostCommentType.ShopProduct, product.Id));
                        else
                            uc.GainGoods(item);
                    }
                    break;

                case ShopProductType.NameTicket:
                    // The name ticket is always delivered by post, never granted directly.
                    uc.GainPost(new UserPost(0, PostSendReason.BuyShopProduct, default(DateTime), Clock.ServiceNow.AddYears(1), Goods.NameTicket(), null, PostCommentType.BuyShopProduct, product.Id));
                    break;

                case ShopProductType.RefillStamina:
                    // Adds one full stamina count without clamping; CheckBuyCondition requires
                    // current stamina below the max count and the sum within StaminaMax.
                    uc.User.Stamina = (short)(uc.User.Stamina + uc.User.GetStaminaMaxCount());
                    break;

                case ShopProductType.InventorySize:
                    // The VIP value is added as extra inventory slots; CheckBuyCondition keeps the
                    // total within the VIP-dependent limit.
                    uc.User.InventoryExtraSize += (short)value;
                    break;

                case ShopProductType.Gold:
                    uc.User.Gold += value;
                    break;

                case ShopProductType.ResetFriendsCoolTime:
                    // Snapshot with ToList because entries are reassigned while iterating.
                    foreach (var kp in uc.Friends.ToList())
                    {
                        uc.Friends[kp.Key] = kp.Value.SetCoplayCoolTime(0);
                    }
                    break;

                case ShopProductType.ResetRegionPlayCount:
                    {
                        // For this product the extra value carries the region id; GainGoods passes
                        // Goods.ValueExtra here.
                        var regionId = extraValue;
                        uc.ResetRegionDailyPlayCount(regionId);
                    }
                    break;

                case ShopProductType.RechargeQuickPlayCount:
                    // Other product types without a case only have their purchase and buy time
                    // recorded above.
                    uc.User.RemainingQuickPlayCount += product.Value;
                    break;
            }
        }

        /// <summary>
        /// Returns 0 when the product has no buy-count entry, since TryGetValue leaves the out
        /// value at its default.
        /// </summary>
        public static short GetProductBuyCount(this TrackableUserContext uc, ShopProduct product)
        {
            var id = (short)EidHelper.GetData(product.Id);
            short count;
            uc.ShopProductBuyCounts.TryGetValue(id, out count);
            return count;
        }


        /// <summary>
        /// Returns 0 when there is no purchase record for the product's PurchaseId.
        /// </summary>
        public static short GetProductBuyCountMonthly(this TrackableUserContext uc, ShopProduct product)
        {
            UserPurchase purchase;
            uc.Purchases.TryGetValue(product.PurchaseId, out purchase);
            return (purchase != null) ? purchase.MonthlyCount : (short)0;
        }

        /// <summary>
        /// Returns default(DateTime) for a product never bought, so callers computing elapsed time
        /// get a very large span.
        /// </summary>
        public static DateTime GetProductBuyTime(this TrackableUserContext uc, ShopProduct product)
        {
            var id = (short)EidHelper.GetData(product.Id);
            DateTime time;
            uc.ShopProductBuyTimes.TryGetValue(id, out time);
            return time;
        }

        /// <summary>
        /// Price is resolved in priority order: tutorial price, event-free, first-free, then the
        /// product's own tiered price with the festival discount applied last.
        /// </summary>
        public static int GetProductPrice(this TrackableUserContext uc, ShopProduct product, int index = 0)
        {
            // 튜토리얼 중이고 잼 가챠 스킵이 아니면 무조건 5000 상품의 가격
            if (product.Type == ShopProductType.RubyGacha && (uc.User.Tutorial & UserTutorial.RubyGachaPrepare) != 0 && (uc.User.Tutorial & UserTutorial.RubyGacha) == 0)
            {
                // During the gacha tutorial the base Price is returned as is, bypassing free
                // offers and every discount.
                return product.Price;
            }

            // 할인 이벤트 || 이벤트 특별 할인 
            if (uc.HasEventFreeProduct(product))
                return 0;

            // 첫 구매 무료인지 체크
            if (uc.HasFirstFreeProduct(product))
                return 0;

            // A never-bought product has a default buy time, so the elapsed span is huge and the
            // repurchase discount flag is false.
            var lastBuyTime = uc.GetProductBuyTime(product);
            var elapsedTime = (Clock.ServiceNow - lastBuyTime);
            var price = product.GetPrice(uc.User.VipLevel,
                                         uc.IsDailyFirstPurchase(product),
                                         (elapsedTime < GameRule.Data.RepurchaseDiscountDuration),
                                         index);

            // The festival rate is a fraction; example: price 999 and rate 0.15 give 849.15,
            // truncated to 849 by the int cast.
            double discountRate = FestivalManager.Instance.ShopProductContext.GetDiscountRate(uc, product.Id);
            price = (int)(price * (1.0 - discountRate));

            return price;
        }

        /// <summary>
        /// 할인 이벤트 특별 할인인지 체크
        /// </summary>
        /// <param name="uc"></param>
        /// <param name="product"></param>
        /// <returns></returns>
        public static bool HasEventFreeProduct(this TrackableUserContext uc, ShopProduct product)
        {
            // Compares today's buy count with the festival's free allowance; example: 2 free per
            // day and 1 bought means the next one is free.
            var buyCount = uc.GetProductBuyCount(product);
            var dailyFreeCount = FestivalManager.Instance.ShopProductContext.GetDailyFreeCount(uc, product.Id);

            return dailyFreeCount > buyCount;
        }

        /// <summary>
        /// First-free offers exist only for the two product ids checked here; each is free until
        /// UseFirstFreeProduct sets its flag.
        /// </summary>
        public static bool HasFirstFreeProduct(this TrackableUserContext uc, ShopProduct product)
        {
            // 스테미너 회복 상품 첫 구입 시
            if ((uc.User.UserFlag & UserFlag.FirstFreeStaminaRefill) == 0 && product.Id == EidTable.ShopProduct.RefillStamina)
                return true;

            // 계속 하기 상품 첫 구입 시
            if ((uc.User.UserFlag & UserFlag.FirstFreeContinue) == 0 && product.Id == EidTable.ShopProduct.ContinueGame)
                return true;

            // Any other product never has a first-free offer.
            return false;
        }

        /// <summary>
        /// Consumes the first-free offer by setting the matching user flag; it must be called only
        /// for the two supported products or it throws.
        /// </summary>
        public static void UseFirstFreeProduct(this TrackableUserContext uc, ShopProduct product)
        {
            switch (product.Id)
            {
                case EidTable.ShopProduct.RefillStamina:
                    uc.User.UserFlag |= UserFlag.FirstFreeStaminaRefill;
                    break;

                case EidTable.ShopProduct.ContinueGame:
                    uc.User.UserFlag |= UserFlag.FirstFreeContinue;
                    break;

                default:
                    // Throws rather than ignoring, so a caller passing an unsupported product
                    // fails loudly instead of silently keeping the offer.
                    throw new ArgumentException("Invalid product: " + product.Id);
            }
        }

        public static bool IsDailyFirstPurchase(this TrackableUserContext uc, ShopProduct product)
        {
            // 구매 횟수가 0회 : 첫 구매
            var count = uc.GetProductBuyCount(product);
            // The same buy counter feeds the daily free count check, so it is read as a per-day
            // count.
            return count == 0;
        }

        /// <summary>
        /// 구매 자격 검사
        /// 로컬 내부 정보만을 사용해서 체크함
        /// </summary>
        /// <param name="uc"></param>
        /// <param name="product"></param>
        /// <returns></returns>
        public static bool CanPurchaseProduct(this TrackableUserContext uc, ShopProduct product)
        {
            // 구매 쿨타임 검사
            var coolTimeDays = uc.GetPurchaseRemainCoolTimeDays(product);
            // Remaining days of 0 or less allow the purchase; a product with no purchase record
            // always yields 0.
            return (coolTimeDays <= 0);
        }

        /// <summary>
        /// 구매물을 구매한 후로부터 흐른 일 수 얻어오기
        /// </summary>
        /// <param name="uc"></param>
        /// <param name="product"></param>
        /// <returns></returns>
        public static int? GetPurchaseElapsedDays(this TrackableUserContext uc, ShopProduct product)
        {
            // 구매 상품이 없는 경우
            if (product.PurchaseId <= 0)
                return null;

            // 구매 정보 얻기
            UserPurchase up;
            // No record for this PurchaseId is treated the same as no purchase product.
            if (uc.Purchases.TryGetValue(product.PurchaseId, out up) == false)
                return null;

            // 지연 시간(일) 구하기
            var elapsedDays = (int)(Clock.ServiceNow.Date - up.PurchaseTime.Date).TotalDays;
            return elapsedDays;
        }

        public static int GetPurchaseRemainCoolTimeDays(this TrackableUserContext uc, ShopProduct product)
        {
            // 지연 시간(일) 구하기
            var elapsedDays = uc.GetPurchaseElapsedDays(product);
            // Example: PurchaseCoolTimeDays 7 and 3 days elapsed leaves 4, so CanPurchaseProduct
            // is false; never purchased yields 0.
            return (elapsedDays != null) ? (product.PurchaseCoolTimeDays - (int)elapsedDays) : 0;
        }

        /// <summary>
        /// 구매물을 가지고 있는지 체크
        /// </summary>
        /// <param name="uc"></param>
        /// <param name="product"></param>
        /// <returns></returns>
        public static bool HasProduct(this TrackableUserContext uc, ShopProduct product)
        {
            // 지연 시간(일) 구하기
            var elapsedDays = uc.GetPurchaseElapsedDays(product);
            // Service is active while elapsed days stay below PurchaseServiceDays; with 30 service
            // days, day 29 is true and day 30 is false.
            return (elapsedDays != null) && (elapsedDays < product.PurchaseServiceDays);
        }

        /// <summary>
        /// Checks whether granting packageItems value times would exceed the ruby, inventory,
        /// jackpot key or medal limits; other goods types are not checked.
        /// </summary>
        public static ResultCode CheckGainPackage(this TrackableUserContext uc, Goods[] packageItems, int value)
        {
            // Ruby amounts are summed per package and multiplied; example: items of 100 and 50
            // rubies with value 3 give 450, compared against total rubies.
            var rubyValue = packageItems.Where(p => p.Type == GoodsType.Ruby).Sum(p => p.Value) * value;
            if (rubyValue > 0 && uc.User.GetRuby() + rubyValue > GameRule.Data.RubyMax)
                return ResultCode.GainFailedMaxRuby;

            // Characters are counted by entry, not by Value, since each entry yields one item.
            var charactorValue = packageItems.Count(p => p.Type == GoodsType.Character) * value;
            if (charactorValue > 0 && uc.Items.Count + charactorValue > uc.GetInventorySizeMax())
                return ResultCode.GainFailedFullInventory;

            var jackpotValue = packageItems.Where(p => p.Type == GoodsType.JackpotKey).Sum(p => p.Value) * value;
            if (jackpotValue > 0 && uc.User.JackpotKey + jackpotValue > GameRule.Data.JackpotKeyMax)
                return ResultCode.GainFailedMaxJackpotKey;

            var medalValue = packageItems.Where(p => p.Type == GoodsType.Medal).Sum(p => p.Value) * value;
            if (medalValue > 0 && uc.User.Medal + medalValue > GameRule.Data.MedalMax)
                return ResultCode.GainFailedMaxMedal;

            return ResultCode.Ok;
        }

        /// <summary>
        /// 보상 주기 전에 체크해야 하는 코드
        /// </summary>
        /// <param name="uc"></param>
        /// <param name="product"></param>
        /// <returns></returns>
        public static ResultCode CheckBuyCondition(this TrackableUserContext uc, ShopProduct product, int parameter = 0, int buyCount = 1)
        {
            // Despite its name, this is the product's VIP value times buyCount and is reused below
            // as the amount for every product type.
            var rubyValue = (product.GetValue(uc.User.VipLevel) * buyCount);

            // 쿨타임 아직 덜 지났으면
            if (uc.CanPurchaseProduct(product) == false)
                return ResultCode.BuyLimitExceed;

            // Quota 체크
            var quotaResult = uc.CheckProductQuota(product);
            // Quota is only checked after the cool time, so a product in cool time reports
            // BuyLimitExceed rather than a quota result.
            if (quotaResult != ResultCode.Ok)
                return quotaResult;

            // 조건 체크
            // * 특이 케이스: 기 구매 상품들과 RequiredPrePurchaseProductId가 연결된 관계지만 오늘 캐싱에 대한 부분의 처리를 위함
            //   해당 상품은 Shop 테이블 관리 상 주의가 필요함.
            if (product.RequiredPrePurchaseProductId > 0)
            {
                // A prerequisite id that is not in the table is ignored and the product stays on
                // sale.
                var preProduct = ShopProduct.Table.TryGet(product.RequiredPrePurchaseProductId);
                if (preProduct != null)
                {
                    // This product is on sale only when the prerequisite was bought, is still in
                    // its purchase cool time, and its service days have already run out; otherwise
                    // NotOnSale is returned.
                    if (uc.CanPurchaseProduct(preProduct) || uc.HasProduct(preProduct))
                    {
                        return ResultCode.NotOnSale;
                    }
                }
            }

            switch (product.Type)
            {
                case ShopProductType.Ruby:
                    // Compares against total rubies, cash and event combined.
                    if (uc.User.GetRuby() + rubyValue > GameRule.Data.RubyMax)
                        return ResultCode.GainFailedMaxRuby;
                    break;

                case ShopProductType.JackpotKey:
                    if (uc.User.JackpotKey + rubyValue > GameRule.Data.JackpotKeyMax)
                        return ResultCode.GainFailedMaxJackpotKey;
                    break;

                case ShopProductType.RubyGacha:
                case ShopProductType.FameGacha:
                    // For gacha types the value is treated as the number of items the pull will
                    // add to the inventory.
                    if (uc.Items.Count + rubyValue > uc.GetInventorySizeMax())
                        return ResultCode.GainFailedFullInventory;
                    break;

                case ShopProductType.RubySubscription:
                    // 구독형 상품은 이미 구매중이라면 구매 불가.
                    if (uc.HasRubySubscription(Clock.ServiceNow))
                        return ResultCode.BuyLimitExceed;

                    // 우편함 체크 필요
                    var result = uc.CheckGainPackage(product.PackageItems, 1); // 패키지 1 개라 가정하고 체크
                    if (result != ResultCode.Ok)
                        return result;

                    break;

                case ShopProductType.Package:
                    // 우편함 체크 필요
                    var packageResult = uc.CheckGainPackage(product.PackageItems, product.GetValue(uc.User.VipLevel)); // VIP 레벨에 따라 개수 결정.., 보상 취득 프로세스 상 팩 개수만큼 각각 수행.
                    // The multiplier is the VIP-dependent package count, since the grant step
                    // repeats the package that many times.
                    if (packageResult != ResultCode.Ok)
                        return packageResult;

                    break;

                case ShopProductType.GrowPackage: // 성장 지원 팩은 초기 구매 내에만 추가 구매 가능으로 함.
                    // Any non-zero progress, including the purchased bit set by GainShopProduct,
                    // blocks further purchases.
                    if (uc.User.GrowPackageRewardProgress != 0)
                        return ResultCode.BuyLimitExceed;

                    break;

                case ShopProductType.NpcUpgrade:
                    // Purchasable only while at least one friend key lies between -3 and -1.
                    if (!uc.Friends.Keys.Any(uid => uid < 0 && uid > -4))
                        return ResultCode.BuyLimitExceed;
                    break;

                case ShopProductType.QuickPlayBonus:
                    break;

                case ShopProductType.RefillStamina:
                    // Refill is refused when stamina is already at or above the max count, and
                    // also when one more full count would pass StaminaMax.
                    if (uc.User.Stamina >= uc.User.GetStaminaMaxCount())
                        return ResultCode.StaminaFulled;

                    if (uc.User.Stamina + uc.User.GetStaminaMaxCount() > GameRule.Data.StaminaMax)
                        return ResultCode.GainFailedMaxStamina;

                    break;

                case ShopProductType.InventorySize:
                    var maxInvenSize = GameRule.Data.GetInventoryExtraSizeMax(uc.User.VipLevel);
                    // The VIP-dependent extra-size limit applies, not the base inventory size.
                    if (uc.User.InventoryExtraSize + rubyValue > maxInvenSize)
                        return ResultCode.BuyLimitExceed;
                    break;

                case ShopProductType.Gold:
                    if (uc.User.Gold + rubyValue > GameRule.Data.GoldMax)
                        return ResultCode.GainFailedMaxGold;
                    break;

                case ShopProductType.ResetFriendsCoolTime:
                    // Requires at least one friend with cool time left; otherwise buying would
                    // have no effect.
                    var exists = uc.Friends.Any(f => uc.GetFriendCoplayLeftCoolTime(Clock.ServiceNow, f.Value.CoplayLastTime, f.Value.CoplayCoolTime) > 0);
                    if (!exists)
                        return ResultCode.ResetFriendCoolTimeNotEffective;
                    break;

                case ShopProductType.ResetRegionPlayCount:
                    {
                        var regionId = parameter;
                        // The parameter is the region id; a reset can only be bought once no daily
                        // plays remain for that region.
                        if (uc.GetRemainingPlayCount(regionId) > 0)
                            return ResultCode.BuyLimitExceed;
                    }
                    break;

                case ShopProductType.RechargeQuickPlayCount:
                    if (uc.User.RemainingQuickPlayCount + rubyValue > GameRule.Data.QuickPlayCountMax)
                        return ResultCode.GainFailedMaxQuickPlayTicket;
                    break;

                case ShopProductType.MedalCharacter:
                    if (uc.Items.Count + rubyValue > uc.GetInventorySizeMax())
                        return ResultCode.GainFailedFullInventory;
                    break;

                case ShopProductType.NameTicket:
                    // 이름 변경 티켓 상품은 보관함 체크 불필요
                    break;

                default:
                    // Product types without a case here, for example gacha types other than ruby
                    // and fame, are refused with Fail.
                    return ResultCode.Fail;
            }

            return ResultCode.Ok;
        }

        public static bool HasRubySubscription(this TrackableUserContext uc, DateTime time)
        {
            // Active when GetRubySubscription finds a subscription for the given time.
            return uc.GetRubySubscription(time) != null;
        }

        public static bool CanTakeRubySubscriptionReward(this TrackableUserContext uc)
        {
            // The flag is set by a subscription purchase or RefreshRubySubscription and read here
            // as "reward can be taken".
            return (uc.User.UserFlag & UserFlag.RubySubscriptionReward) != 0;
        }

        /// <summary>
        /// Re-arms the subscription reward flag for the day when a subscription is active; returns
        /// whether it did.
        /// </summary>
        public static bool RefreshRubySubscription(this TrackableUserContext uc, DateTime today)
        {
            if (uc.HasRubySubscription(today) == false)
                return false;

            uc.User.UserFlag |= UserFlag.RubySubscriptionReward;
            return true;
        }

        public static int GetRemainingRubyGachaCount(this TrackableUserContext uc)
        {
            // The price goes through GetProductPrice, so tutorial, free offers and festival
            // discounts all apply.
            var price = uc.GetProductPrice(ShopProduct.Table[EidTable.ShopProduct.RubyGacha]);
            // Integer division of total rubies by price; a free price reports 1 instead of
            // dividing by zero.
            return (price > 0) ? uc.User.GetRuby() / price : 1;
        }

        public static int GetRemainingFameGachaCount(this TrackableUserContext uc)
        {
            var price = uc.GetProductPrice(ShopProduct.Table[EidTable.ShopProduct.FameGachaMultiple]);
            // Fame is the currency here; a free price reports 1.
            return (price > 0) ? uc.User.Fame / price : 1;
        }

        public static int GetRemainingMedalGachaCount(this TrackableUserContext uc)
        {
            var price = uc.GetProductPrice(ShopProduct.Table[EidTable.ShopProduct.MedalGachaMultiple]);
            // Medals are the currency here; a free price reports 1.
            return (price > 0) ? uc.User.Medal / price : 1;
        }

        /// <summary>
        /// 구매 쿼터 검사
        /// 로컬 내부 정보만을 사용해서 체크함
        /// </summary>
        /// <param name="uc"></param>
        /// <param name="product"></param>
        /// <returns></returns>
        public static ResultCode CheckProductQuota(this TrackableUserContext uc, ShopProduct product)
        {
            // 일 구매 제한 수량
            # region VIP 당 제한 수치 처리로 변경
            var monthlyQuota = product.GetMonthlyQuota(uc.User.VipLevel);
            // Monthly quota is checked before the daily one, so hitting both returns
            // NotEnoughMonthlyQuota.
            var buyCountMonthly = uc.GetProductBuyCountMonthly(product);
            // A quota of 0 or less means unlimited for that period.
            if (monthlyQuota > 0)
            {
                if (buyCountMonthly >= monthlyQuota)
                    return ResultCode.NotEnoughMonthlyQuota;
            }

            var dailyQuota = product.GetQuota(uc.User.VipLevel);
            var buyCount = uc.GetProductBuyCount(product);
            if (dailyQuota > 0)
            {
                // Example: daily quota 3 and 3 buys already today returns NotEnoughQuota.
                if (buyCount >= dailyQuota)
                    return ResultCode.NotEnoughQuota;
            }
            # endregion 

            return ResultCode.Ok;
        }

        /// <summary>
        /// Spends from RubyCash first and takes the rest from RubyEvent; returns false without
        /// change when the total is insufficient.
        /// </summary>
        public static bool SpendRuby(this TrackableUserContext uc, int amount)
        {
            if (uc.User.GetRuby() < amount)
                return false;

            // When cash alone covers the amount, event rubies are untouched.
            if (uc.User.RubyCash >= amount)
            {
                uc.User.RubyCash -= amount;
            }
            else
            {
                // Example: cash 30, event 50, amount 50: the remaining 20 comes from event,
                // leaving cash 0 and event 30.
                amount -= uc.User.RubyCash;
                uc.User.RubyCash = 0;
                uc.User.RubyEvent -= amount;
            }

            return true;
        }

        /// <summary>
        /// Returns false and spends nothing when stamina is short.
        /// </summary>
        public static bool SpendStamina(this TrackableUserContext uc, short amount)
        {
            if (uc.User.Stamina < amount)
                return false;

            // The refill timer restarts only when this spend crosses from at-or-above the max
            // count to below it; example: max 50, stamina 55, spend 10 leaves 45 and starts the
            // timer, while going from 45 to 40 keeps the running timer.
            uc.User.Stamina -= amount;

            // 체력 회복 타이머
            if (uc.User.Stamina < uc.User.GetStaminaMaxCount() &&
                uc.User.Stamina + amount >= uc.User.GetStaminaMaxCount())
                uc.User.StaminaRefillTime = Clock.ServiceNow;

            return true;
        }

        /// <summary>
        /// Same rules as SpendStamina, applied to raid stamina and its own refill time.
        /// </summary>
        public static bool SpendRaidStamina(this TrackableUserContext uc, short amount)
        {
            if (uc.User.RaidStamina < amount)
                return false;

            // The refill time is reset only when crossing below the raid max count, so an already
            // running timer keeps its start.
            uc.User.RaidStamina -= amount;

            // 체력 회복 타이머
            if (uc.User.RaidStamina < uc.User.GetRaidStaminaMaxCount() &&
                uc.User.RaidStamina + amount >= uc.User.GetRaidStaminaMaxCount())
                uc.User.RaidStaminaRefillTime = Clock.ServiceNow;

            return true;
        }

        public static bool GetUserConfigFlag(this TrackableUserContext uc, UserConfigFlag flag)
        {
            // Every bit of the flag must be set, so a combined flag returns true only when all of
            // its parts are on.
            return ((uc.User.UserConfigFlag & flag) == flag);
        }

        public static UserItem GetItem(this TrackableUserContext uc, int itemId)
        {
            UserItem item;

            // Returns null for an unknown item id.
            return (uc.Items.TryGetValue(itemId, out item) ? item : null);
        }

        public static KeyValuePair<int, UserItem> GetItemPair(this TrackableUserContext uc, int itemId)
        {
            UserItem item;

            // A missing item yields key 0 with a null value; item ids start at 1, so key 0 means
            // "not found".
            return (uc.Items.TryGetValue(itemId, out item) ? new KeyValuePair<int, UserItem>(itemId, item) : new KeyValuePair<int, UserItem>(0, null));
        }

        public static bool IsItemInTeam(this TrackableUserContext uc, int itemId)
        {
            // Only the four member slots are checked; any team containing the item counts.
            return uc.Teams.Any(i => i.Value.Member0 == itemId || i.Value.Member1 == itemId || i.Value.Member2 == itemId || i.Value.Member3 == itemId);
        }

        /// <summary>
        /// Assigns the next item id, timestamps the item, updates the ID card state for a
        /// first-seen card, stores the item and then advances item and character missions.
        /// </summary>
        public static KeyValuePair<int, UserItem> GainItem(this TrackableUserContext uc, UserItem item)
        {
            // Ids run from LastItemId + 1, so the first item ever gets 1 and 0 stays free as the
            // "none" marker.
            var itemId = uc.User.LastItemId + 1; // start with 1

            // Only a default time is replaced; items that already carry a time keep it.
            if (item.Time == default(DateTime))
                item = item.SetTime(Clock.ServiceNow);

            #region ID Card System
            // 카드 눈에 불 들어오는 효과를 위한 처리
            var c = Character.Table[item.CharacterId];
            // A CardId of 0 means the character has no ID card, so card state and auto-favourite
            // are skipped.
            if (c.CardId != 0)
            {
                var cardState = uc.GetCardState(c.CardId);
                // Card state is set only for cards never collected before; later upgrades go
                // through NoticeItemLevelUp and NoticeItemEvolved.
                if (cardState == UserCardState.NeverCollected)
                {
                    // An item obtained already at max level jumps straight to MaxLevelAchieved.
                    var newCardState = (item.Level < c.MaxLevel) ? UserCardState.FirstAchieved
                                                                 : UserCardState.MaxLevelAchieved;
                    uc.SetCardState(c.CardId, newCardState);

                    // 자동 즐겨찾기
                    if (item.Character.Rarity >= GameRule.Data.AutoFavoriteCharacterRarity && !item.Character.IsMaterial)
                    {
                        item = item.SetProtected(true);
                    }
                }
            }
            #endregion
            // 아이템 지급
            uc.Items.Add(itemId, item);
            // LastItemId is advanced after the add, keeping it equal to the highest id handed out.
            uc.User.LastItemId = itemId;

            // 미션 처리
            uc.UpdateCharacterMission(MissionType.GetItem, c, 1);
            uc.UpdateGetCharacterMission(c.Id, 1);

            return new KeyValuePair<int, UserItem>(itemId, item);
        }

        public static KeyValuePair<int, UserItem> GainItem(this TrackableUserContext uc, int characterId, short level = 1, short powerLevel = 0)
        {
            var userItem = new UserItem(Clock.ServiceNow, characterId, 0, level, 0, powerLevel, 0, 0, 0);
            // The convenience overload builds a new UserItem stamped with the current time and
            // hands it to the main GainItem.
            return uc.GainItem(userItem);
        }

        public static UserSoulStone GetSoulStone(this TrackableUserContext uc, int soulStoneId)
        {
            UserSoulStone soulStone;

            // Returns null for a soul stone the user does not hold.
            return (uc.SoulStones.TryGetValue(soulStoneId, out soulStone) ? soulStone : null);
        }

        public static KeyValuePair<int, UserSoulStone> GainSoulStone(this TrackableUserContext uc, int soulStoneId, short count)
        {
            // A new stone starts at count; an existing one adds count to its current count, and
            // the result is written back as a new value.
            uc.SoulStones.AddOrUpdate(soulStoneId,
                                      id => new UserSoulStone(count),
                                      (id, soulStone) => soulStone.SetCount((short)(soulStone.Count + count)));

            // Reads the stored value back so the caller gets the updated count.
            return new KeyValuePair<int, UserSoulStone>(soulStoneId, uc.SoulStones[soulStoneId]);
        }

        public static int GetInventorySizeMax(this TrackableUserContext uc)
        {
            // Adds the rank-based base size to the VIP-level maximum extra size.
            return GameRule.Data.GetInventoryBaseSize(uc.User.Rank) +
                   GameRule.Data.GetInventoryExtraSizeMax(uc.User.VipLevel);
        }

        /// <summary>
        /// Applies one Goods entry, clamping most currencies to their GameRule maximum; callers
        /// wanting rejection instead of clamping must call CheckGainGoods first.
        /// </summary>
        public static void GainGoods(this TrackableUserContext uc, Goods goods)
        {
            switch (goods.Type)
            {
                case GoodsType.Character:
                    // ValueExtra is used as the power level of the new character item.
                    uc.GainItem(goods.Value, level: 1, powerLevel: (short)goods.ValueExtra);
                    break;

                case GoodsType.SoulStone:
                    // ValueExtra is the number of stones; Value is the soul stone id.
                    uc.GainSoulStone(goods.Value, (short)goods.ValueExtra);
                    break;

                case GoodsType.Stamina:
                    uc.User.Stamina = (short)Math.Min(uc.User.Stamina + goods.Value, GameRule.Data.StaminaMax);
                    break;

                case GoodsType.RaidStamina:
                    uc.User.RaidStamina = (short)Math.Min(uc.User.RaidStamina + goods.Value, GameRule.Data.RaidStaminaMax);
                    break;

                case GoodsType.Gold:
                    uc.User.Gold = Math.Min(uc.User.Gold + goods.Value, GameRule.Data.GoldMax);
                    break;

                case GoodsType.Ruby:
                    // Event rubies are capped so cash plus event stays within RubyMax; example:
                    // max 1000, cash 300, event 600, gain 200 gives min(800, 700) = 700.
                    uc.User.RubyEvent = Math.Min(uc.User.RubyEvent + goods.Value, GameRule.Data.RubyMax - uc.User.RubyCash);
                    break;

                case GoodsType.Fame:
                    uc.User.Fame = Math.Min(uc.User.Fame + goods.Value, GameRule.Data.FameMax);
                    break;

                case GoodsType.Medal:
                    uc.User.Medal = Math.Min(uc.User.Medal + goods.Value, GameRule.Data.MedalMax);
                    break;

                case GoodsType.JackpotKey:
                    // Jackpot keys are clamped to 0..JackpotKeyMax by GainJackpotKey.
                    uc.GainJackpotKey(goods.Value);
                    break;

                case GoodsType.QuickPlayTicket:
                    uc.User.RemainingQuickPlayCount = Math.Min(uc.User.RemainingQuickPlayCount + goods.Value, GameRule.Data.QuickPlayCountMax);
                    break;

                case GoodsType.ShopProduct:
                    // A goods entry can wrap a shop product; ValueExtra is forwarded as
                    // GainShopProduct's extra value, such as a region id.
                    var product = ShopProduct.Table.TryGet(goods.Value);
                    if (product != null)
                        uc.GainShopProduct(product, goods.ValueExtra);
                    else
                        throw new ArgumentOutOfRangeException();
                    break;

                default:
                    // Goods types without a case throw, including Gacha, CharacterPickTicket and
                    // NameTicket, which CheckGainGoods accepts.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Checks whether GainGoods would stay within limits, returning a failure code rather than
        /// clamping; NameTicket, Gacha and CharacterPickTicket always pass.
        /// </summary>
        public static ResultCode CheckGainGoods(this TrackableUserContext uc, Goods goods, bool ignoreInventorySize = false)
        {
            // With ignoreInventorySize true the VIP maximum size is used; otherwise the user's
            // current inventory size is used.
            var inventorySize = ignoreInventorySize ? uc.GetInventorySizeMax() : uc.User.GetInventorySize();

            switch (goods.Type)
            {
                case GoodsType.Character:
                    // The check is for one more character, so a full inventory fails even with no
                    // overflow beyond it.
                    if (uc.Items.Count >= inventorySize)
                        return ResultCode.GainFailedFullInventory;

                    break;

                case GoodsType.SoulStone:
                    UserSoulStone userSoulStone;

                    // 기존에 보유한 경우 상한만 검사
                    if (uc.SoulStones.TryGetValue(goods.Value, out userSoulStone))
                    {
                        // For an existing stone the new total must stay within SoulStoneMax.
                        if (userSoulStone.Count + goods.ValueExtra > GameRule.Data.SoulStoneMax)
                            return ResultCode.GainFailedMaxSoulStone;
                    }
                    else
                    {
                        // 단일로 범위 초과 체크
                        if (goods.ValueExtra > GameRule.Data.SoulStoneMax)
                            return ResultCode.GainFailedMaxSoulStone;
                    }

                    // 지급량이 음수일 경우
                    if (goods.ValueExtra < 0)
                        return ResultCode.GainFailedNegativeValue;

                    break;

                case GoodsType.Stamina:
                    if (uc.User.Stamina + goods.Value > GameRule.Data.StaminaMax)
                        return ResultCode.GainFailedMaxStamina;

                    if (goods.Value < 0)
                        return ResultCode.GainFailedNegativeValue;

                    break;

                case GoodsType.RaidStamina:
                    if (uc.User.RaidStamina + goods.Value > GameRule.Data.RaidStaminaMax)
                        return ResultCode.GainFailedMaxRaidStamina;

                    if (goods.Value < 0)
                        return ResultCode.GainFailedNegativeValue;

                    break;

                case GoodsType.Gold:
                    if (uc.User.Gold + goods.Value > GameRule.Data.GoldMax)
                        return ResultCode.GainFailedMaxGold;

                    if (goods.Value < 0)
                        return ResultCode.GainFailedNegativeValue;

                    break;

                case GoodsType.Ruby:
                    // Total rubies, cash plus event, are compared against RubyMax.
                    if (uc.User.GetRuby() + goods.Value > GameRule.Data.RubyMax)
                        return ResultCode.GainFailedMaxRuby;

                    if (goods.Value < 0)
                        return ResultCode.GainFailedNegativeValue;

                    break;

                case GoodsType.Fame:
                    if (uc.User.Fame + goods.Value > GameRule.Data.FameMax)
                        return ResultCode.GainFailedMaxFame;

                    if (goods.Value < 0)
                        return ResultCode.GainFailedNegativeValue;

                    break;

                case GoodsType.Medal:
                    if (uc.User.Medal + goods.Value > GameRule.Data.MedalMax)
                        return ResultCode.GainFailedMaxMedal;

                    if (goods.Value < 0)
                        return ResultCode.GainFailedNegativeValue;

                    break;

                case GoodsType.ShopProduct:
                    var product = ShopProduct.Table.TryGet(goods.Value);
                    if (product == null)
                        return ResultCode.GainFailedInvalidGoods;

                    // Gacha, continue and additional-reward products cannot be granted as goods.
                    switch (product.Type)
                    {
                        case ShopProductType.RubyGacha:
                        case ShopProductType.FameGacha:
                        case ShopProductType.ContinueGame:
                        case ShopProductType.RewardAdditional:
                            return ResultCode.GainInvalidShopProduct;

                        default:
                            // ValueExtra is passed as CheckBuyCondition's parameter, e.g. the
                            // region id for ResetRegionPlayCount, so cool time, quota and type
                            // limits all apply.
                            var result = uc.CheckBuyCondition(product, goods.ValueExtra);
                            if (result != ResultCode.Ok)
                                return result;
                            break;
                    }
                    break;

                case GoodsType.Gacha:
                    break;

                case GoodsType.CharacterPickTicket:
                    break;

                case GoodsType.QuickPlayTicket:
                    if (uc.User.RemainingQuickPlayCount + goods.Value > GameRule.Data.QuickPlayCountMax)
                        return ResultCode.GainFailedMaxQuickPlayTicket;

                    if (goods.Value < 0)
                        return ResultCode.GainFailedNegativeValue;

                    break;

                case GoodsType.JackpotKey:
                    if (uc.User.JackpotKey + goods.Value > GameRule.Data.JackpotKeyMax)
                        return ResultCode.GainFailedMaxJackpotKey;
                    break;

                case GoodsType.NameTicket:
                    // 보상없이 사용되기에 What If 다룰 필요가 없는 케이스가 다수이므로 제외.
                    break;

                default:
                    // Unknown goods types are rejected.
                    return ResultCode.GainFailedInvalidGoods;
            }

            return ResultCode.Ok;
        }

        /// <summary>
        /// Removes an item and blanks every team slot that referenced it; returns false when the
        /// item did not exist, leaving teams untouched.
        /// </summary>
        public static bool RemoveItem(this TrackableUserContext uc, int itemId)
        {
            if (uc.Items.Remove(itemId) == false)
                return false;

            // Teams are collected first so that uc.Teams can be reassigned inside the loop.
            var updateTeams = uc.Teams.Where(i => i.Value.MembersContains(itemId)).ToList();
            foreach (var team in updateTeams)
            {
                // Slots holding the removed id become 0, the empty marker; other slots keep their
                // ids and positions.
                uc.Teams[team.Key] = team.Value.SetMembers(team.Value.Members.Select(t => itemId == t ? 0 : t).ToArray());
            }

            return true;
        }

        public static CharacterElement GetFirstGivenCharacterElement(this TrackableUserContext uc)
        {
            // Takes the lowest friend uid; Enumerable.Min throws on an empty set, so at least one
            // friend must exist.
            var uid = uc.Friends.Min(f => f.Key);
            return Npc.GetElementFromUid(uid);
        }
        /// <summary>
        /// Thin wrapper that fixes the team type to Normal.
        /// </summary>
        public static void SetNormalTeamCount(this TrackableUserContext uc, int count)
        {
            uc.SetTeamCount(UserTeamType.Normal, count);
        }

        /// <summary>
        /// Thin wrapper that fixes the team type to Endless.
        /// </summary>
        public static void SetEndlessTeamCount(this TrackableUserContext uc, int count)
        {
            uc.SetTeamCount(UserTeamType.Endless, count);
        }

        /// <summary>
        /// Grows or shrinks the set of teams of one type to count, assuming team slots are numbered
        /// contiguously from 1.
        /// </summary>
        public static void SetTeamCount(this TrackableUserContext uc, UserTeamType teamType, int count)
        {
            // The current count is taken from the keys that GameRule classifies as this team type.
            var prevCount = (teamType == UserTeamType.Endless) ?
                uc.Teams.Count(t => GameRule.Data.IsEndlessTeam(t.Key))
            :
                uc.Teams.Count(t => GameRule.Data.IsNormalTeam(t.Key));

            if (count < prevCount)
            {
                // Example: 3 existing teams and count 1 removes slots 2 and 3; team numbers are
                // 1-based, hence i + 1.
                for (int i = count; i < prevCount; i++)
                    uc.Teams.Remove(GameRule.Data.GetTeamId(teamType, (byte)(i + 1)));
            }
            else if (count > prevCount)
            {
                // New slots get an empty UserTeam with no name and all four members 0.
                for (int i = prevCount; i < count; i++)
                    uc.Teams[GameRule.Data.GetTeamId(teamType, (byte)(i + 1))] = new UserTeam("", 0, 0, 0, 0);
            }
        }

        /// <summary>
        /// After a level-up, moves the item's card to MaxLevelAchieved once the item reaches its
        /// character's MaxLevel; a null item is ignored.
        /// </summary>
        public static void NoticeItemLevelUp(this TrackableUserContext uc, int itemId, UserItem item)
        {
            if (item == null)
                return;

            // ID Card System: 레벨 업의 경우 카드의 상태가 MaxLevelAchieved로 갈 수 있음
            var c = Character.Table[item.CharacterId];
            // Only upgrades to MaxLevelAchieved; a level below max never changes the card state.
            if (c.CardId != 0 && item.Level >= c.MaxLevel)
                uc.SetCardState(c.CardId, UserCardState.MaxLevelAchieved);
        }

        /// <summary>
        /// After evolution, sets the card to FirstAchieved or MaxLevelAchieved by the item's level,
        /// but never downgrades a card already at MaxLevelAchieved.
        /// </summary>
        public static void NoticeItemEvolved(this TrackableUserContext uc, int itemId, UserItem item)
        {
            if (item == null)
                return;

            // ID Card System: 진화의 경우 카드의 상태가 FirstAchieved로 갈 수 있음
            var c = Character.Table[item.CharacterId];
            if (c.CardId != 0)
            {
                var cardState = uc.GetCardState(c.CardId);
                // This check also upgrades a NeverCollected card, so evolving into a new character
                // marks its card as collected.
                if (cardState != UserCardState.MaxLevelAchieved)
                {
                    var newCardState = (item.Level < c.MaxLevel) ? UserCardState.FirstAchieved
                                                                 : UserCardState.MaxLevelAchieved;
                    uc.SetCardState(c.CardId, newCardState);
                }
            }
        }

        /// <summary>
        /// Base cards use one bit each, so 64 fit in one long; card ids map to group key (id-1)/64
        /// and bit (id-1)%64.
        /// </summary>
        private const int BaseCardPerGroup = 64;
        /// <summary>
        /// Card states use 2 bits each, so 31 cards use 62 bits of a long and the top two bits stay
        /// unused.
        /// </summary>
        private const int CardPerGroup = 31; // 31 * 2 <= 64
        /// <summary>
        /// Width of one card state; CardBitMask below must cover exactly these bits.
        /// </summary>
        private const byte CardBitCount = 2;
        private const byte CardBitMask = 0x3;

        /// <summary>
        /// Ids of 0 or below, and groups with no stored long, read as false.
        /// </summary>
        public static bool GetBaseCardMaxTranscended(this TrackableUserContext uc, int baseCardId)
        {
            if (baseCardId <= 0)
                return false;

            var zeroBased = baseCardId - 1;
            var key = (byte)(zeroBased / BaseCardPerGroup);
            long value;
            if (!uc.BaseCards.TryGetValue(key, out value))
                return false;

            var dataIndex = zeroBased % BaseCardPerGroup;
            // Example: baseCardId 70 gives zeroBased 69, key 1 and bit 5; the shift binds tighter
            // than the & in this expression.
            return (1L << dataIndex & value) != 0x0L;
        }

        /// <summary>
        /// Sets or clears one base-card bit; ids of 0 or below are ignored.
        /// </summary>
        public static void SetBaseCardMaxTranscended(this TrackableUserContext uc, int baseCardId, bool yes)
        {
            if (baseCardId <= 0)
                return;

            var zeroBased = baseCardId - 1;
            var key = (byte)(zeroBased / BaseCardPerGroup);
            long prev;
            // A missing group starts from 0, so clearing a bit in a missing group writes nothing.
            uc.BaseCards.TryGetValue(key, out prev);

            var dataIndex = zeroBased % BaseCardPerGroup;
            var newData = yes ? (prev | (1L << dataIndex)) :
                                (prev & ~(1L << dataIndex));

            // The write is skipped when the bit already has the requested value.
            if (newData != prev)
                uc.BaseCards[key] = newData;
        }

        /// <summary>
        /// Card 상태를 얻습니다.
        /// </summary>
        /// <param name="uc"></param>
        /// <param name="cardId"></param>
        /// <returns></returns>
        public static UserCardState GetCardState(this TrackableUserContext uc, int cardId)
        {
            // Ids of 0 or below and groups with no stored long read as NeverCollected, which must
            // therefore be state value 0.
            if (cardId <= 0)
                return UserCardState.NeverCollected;

            var zeroBased = cardId - 1;
            var key = (byte)(zeroBased / CardPerGroup);
            long value;
            if (!uc.Cards.TryGetValue(key, out value))
                return UserCardState.NeverCollected;

            // Example: cardId 40 gives zeroBased 39, key 1 and bit offset (39 % 31) * 2 = 16, so
            // the state sits in bits 16 and 17.
            var dataIndex = (zeroBased % CardPerGroup) * CardBitCount;
            var stateBits = ((value >> dataIndex) & CardBitMask);
            // Only 2 bits are read, so just the first four UserCardState values can be stored.
            return (UserCardState)stateBits;
        }

        /// <summary>
        /// Card 상태를 설정합니다.
        /// </summary>
        /// <param name="uc"></param>
        /// <param name="cardId"></param>
        /// <param name="state"></param>
        public static void SetCardState(this TrackableUserContext uc, int cardId, UserCardState state)
        {
            // Card ids of 0 or below are ignored.
            if (cardId <= 0)
                return;

            var zeroBased = cardId - 1;
            var key = (byte)(zeroBased / CardPerGroup);
            long prev;
            uc.Cards.TryGetValue(key, out prev);

            var dataIndex = (zeroBased % CardPerGroup) * CardBitCount;
            // The state must fit in 2 bits; a larger value would spill into the neighbouring
            // card's bits.
            var newStateBits = (((long)state) << dataIndex);
            var maskBits = ((long)CardBitMask << dataIndex);
            // The old 2 bits are cleared before the new ones are ORed in, so any state can
            // overwrite any other.
            var newData = (prev & ~maskBits) | newStateBits;

            // The write is skipped when nothing changed, so an unchanged state leaves the
            // dictionary untouched.
            if (newData != prev)
                uc.Cards[key] = newData;
        }

        /// <summary>
        /// 카드를 모으기(?) 시작한 카드들의 id 모음을 얻습니다.
        /// </summary>
        public static IEnumerable<int> GetCollectedCardIds(this TrackableUserContext uc)
        {
            // Evaluated lazily against the current card state; characters sharing a card id
            // produce that id more than once, and CardId 0 is excluded because it reads as
            // NeverCollected.
            return Character.Table.Values.Select(c => c.CardId)
                                         .Where(cardId => GetCardState(uc, cardId) != UserCardState.NeverCollected);
        }

        #region Friend/NPC
        public static UserFriend GetFriend(this TrackableUserContext uc, int uid)
        {
            // A null friend collection is treated like an unknown uid and yields null.
            if (uc.Friends == null)
                return null;

            UserFriend friend;
            uc.Friends.TryGetValue(uid, out friend);
            return friend;
        }

        public static int GetFriendCoplayLeftCoolTime(this TrackableUserContext uc, DateTime now, DateTime coplayLastTime, short coplayCoolTime)
        {
            // A friend never coplayed with, or with no cool time, has 0 minutes left.
            if (coplayLastTime == DateTime.MinValue || coplayCoolTime == 0)
                return 0;

            // Cool time is in minutes; example: 60 minutes and 25 elapsed leaves 35, and it never
            // goes below 0.
            return Math.Max(coplayCoolTime - (int)(now - coplayLastTime).TotalMinutes, 0);
        }

        #endregion

        /// <summary>
        /// 소울스톤으로 조합 가능한 캐릭터 수를 얻습니다.
        /// </summary>
        public static int GetSoulStoneCraftableCount(this TrackableUserContext uc)
        {
            // Each stone contributes count divided by its recipe's Required amount, truncated;
            // example: 25 stones with Required 10 count as 2.
            return uc.SoulStones.Sum(p => p.Value.Count / SoulStone.Table[p.Key].Required);
        }

        #region Stage Play Count

        /// <summary>
        /// Regions with no entry have played 0 times.
        /// </summary>
        public static short GetRegionPlayCount(this TrackableUserContext uc, int regionId)
        {
            short count;

            uc.RegionPlayCounts.TryGetValue(regionId, out count);

            return count;
        }

        public static byte GetRemainingPlayCount(this TrackableUserContext uc, int regionId)
        {
            var count = uc.GetRegionPlayCount(regionId);
            var maxCount = GameRule.Data.GetDailyMaxPlayCount(uc, regionId);

            // Clamped at 0 and cast to byte, so the daily maximum is expected to fit a byte.
            return (byte)Math.Max(maxCount - count, 0);
        }

        /// <summary>
        /// 무한던전(이벤트던전) 및 일일던전 플레이 카운트 증가
        /// </summary>
        /// <param name="uc"></param>
        /// <param name="regionId"></param>
        public static void IncreaseRegionDailyPlayCount(this TrackableUserContext uc, int regionId)
        {
            // The entry is created at 0 first so the increment below always has a key to update.
            if (uc.RegionPlayCounts.ContainsKey(regionId) == false)
                uc.RegionPlayCounts.Add(regionId, 0);

            uc.RegionPlayCounts[regionId] += 1;
        }

        public static void ResetRegionDailyPlayCount(this TrackableUserContext uc, int regionId)
        {
            // Regions with no entry are already at 0, so nothing is written for them.
            if (uc.RegionPlayCounts.ContainsKey(regionId) == false)
                return;

            uc.RegionPlayCounts[regionId] = 0;
        }

        /// <summary>
        /// 던전(일일던전,이벤트던전) 부수기 카운트 취득
        /// </summary>
        /// <param name="uc"></param>
        /// <param name="regionId"></param>
        /// <returns></returns>
        public static short GetRegionDiscountCount(this TrackableUserContext uc, int regionId)
        {
            // Regions with no entry have a count of 0.
            short count;

            uc.RegionDiscountCounts.TryGetValue(regionId, out count);

            return count;
        }

        /// <summary>
        /// 던전(일일던전,이벤트던전) 부수기 남은 카운트 취득
        /// </summary>
        /// <param name="uc"></param>
        /// <param name="regionId"></param>
        /// <returns></returns>
        public static byte GetRemainingRegionDiscountCount(this TrackableUserContext uc, int regionId)
        {
            var count = uc.GetRegionDiscountCount(regionId);
            // The remaining count is RegionDiscountCountMax minus used, clamped at 0 and cast to
            // byte.
            return (byte)Math.Max(GameRule.Data.RegionDiscountCountMax - count, 0);
        }

        /// <summary>
        /// 던전(일일던전,이벤트던전) 부수기 카운트 증가
        /// </summary>
        /// <param name="uc"></param>
        /// <param name="regionId"></param>
        public static void IncreaseRegionDiscountCount(this TrackableUserContext uc, int regionId)
        {
            // Same create-then-increment pattern as IncreaseRegionDailyPlayCount.
            if (uc.RegionDiscountCounts.ContainsKey(regionId) == false)
                uc.RegionDiscountCounts.Add(regionId, 0);

            uc.RegionDiscountCounts[regionId] += 1;
        }

        #endregion

        #region Guild/Coplay

        public static short GetGuildCoplayCount(this TrackableUserContext uc)
        {
            // The coplay count lives under a single key, 0; a missing entry reads as 0.
            short count;

            uc.GuildCoplayCount.TryGetValue((byte)0, out count);

            return count;
        }

        public static short GetRemainingGuildCoplayCount(this TrackableUserContext uc)
        {
            var coplayCount = uc.GetGuildCoplayCount();
            var guildLevel = uc.User.GuildLevel;
            // The per-level limits are indexed from guild level 1 at index 0; guild level 0 means
            // no coplay allowed.
            var maxCoplayCount = ((guildLevel > 0) ? GameRule.Data.GuildMaxCoplayCount[guildLevel - 1] : 0);

            return (short)Math.Max(maxCoplayCount - coplayCount, 0);
        }

        public static void IncreaseGuildCoplayCount(this TrackableUserContext uc)
        {
            // Creates the single key-0 entry on first use so the increment cannot fail.
            if (uc.GuildCoplayCount.ContainsKey((byte)0) == false)
                uc.GuildCoplayCount.Add((byte)0, 0);

            uc.GuildCoplayCount[(byte)0]++;
        }

        public static short GetGuildFreeContributionCount(this TrackableUserContext uc)
        {
            // Stored under the single key 0; a missing entry reads as 0.
            short count;

            uc.GuildFreeContributionCount.TryGetValue((byte)0, out count);

            return count;
        }

        public static short GetRemainingGuildFreeContributionCount(this TrackableUserContext uc)
        {
            var count = uc.GetGuildFreeContributionCount();

            // The remaining count is clamped at 0 when the used count exceeds the maximum.
            return (short)Math.Max(GameRule.Data.GuildFreeContrbutionCountMax - count, 0);
        }

        public static void IncreaseGuildFreeContributionCount(this TrackableUserContext uc)
        {
            // Creates the single key-0 entry on first use.
            if (uc.GuildFreeContributionCount.ContainsKey((byte)0) == false)
                uc.GuildFreeContributionCount.Add((byte)0, 0);

            uc.GuildFreeContributionCount[(byte)0]++;
        }

        #endregion

        #region Stage Clear Check

        /// <summary>
        /// 스테이지 클리어 여부 체크
        /// </summary>
        /// <param name="uc"></param>
        /// <param name="stageId"></param>
        /// <returns></returns>
        public static bool IsStageCleared(this TrackableUserContext uc, int stageId)
        {
            // The stage id must exist in Stage.Table.
            var stage = Stage.Table[stageId];

            // Progress-based types compare against the highest cleared stage id, so ids are
            // expected to increase along the path; other types are cleared once they hold any
            // grade.
            if (stage.Type == RegionType.Normal)
            {
                return uc.User.MaxStage >= stageId;
            }
            else if (stage.Type == RegionType.Horde)
            {
                return uc.User.HordeMaxStage >= stageId;
            }
            else if (stage.Type == RegionType.Superior)
            {
                return uc.User.SuperiorMaxStage >= stageId;
            }
            else
            {
                return uc.GetStageGrade(stage.GradeId) > UserStageGrade.None;
            }
        }

        #endregion

        #region Quick Play Bonus

        /// <summary>
        /// 퀵플레이 보너스 횟수 계산
        /// </summary>
        /// <param name="uc"></param>
        /// <returns></returns>
        public static int GetQuickPlayBonusCount(this TrackableUserContext uc)
        {
            // Sums VIP-level values of every QuickPlayBonus product whose service period is still
            // running.
            return ShopProduct.Table.Values.Where(p => p.Type == ShopProductType.QuickPlayBonus && uc.HasProduct(p))
                                           .Sum(p => p.GetValue(uc.User.VipLevel));
        }

        /// <summary>
        /// 매일 퀵플레이 티켓 지급
        /// </summary>
        /// <param name="uc"></param>
        public static void TakeDailyQuickPlayTicket(this TrackableUserContext uc)
        {
            // Nothing is posted when the VIP level grants fewer than one ticket.
            var increase = GameRule.Data.GetDailyIncreaseQuickPlayTicketCount(uc.User.VipLevel);
            if (increase < 1) return;

            // The ticket post expires after one day.
            uc.GainPost(new UserPost(0, PostSendReason.DailyQuickPlayTicket, default(DateTime), Clock.ServiceNow.AddDays(1), Goods.QuickPlayTicket(increase), null, PostCommentType.DailyQuickPlayTicket, 0));
        }

        #endregion Quick Play Bonus

        public static void TakeDailyJackpotKey(this TrackableUserContext uc)
        {
            // Jackpot keys are sent by post, expiring after one day, rather than granted directly.
            uc.GainPost(new UserPost(0, PostSendReason.DailyJackpotKey, default(DateTime), Clock.ServiceNow.AddDays(1), Goods.JackpotKey(GameRule.Data.DailyJackpotKeyCount), null, PostCommentType.DailyJackpotKey, 0));
        }

        #region Stage Grade

        /// <summary>
        /// Grades are packed 3 bits each, 21 per long; ids of 0 or below and missing groups read as
        /// None.
        /// </summary>
        public static UserStageGrade GetStageGrade(this TrackableUserContext uc, int gradeId)
        {
            if (gradeId <= 0)
                return UserStageGrade.None;

            var zeroBased = gradeId - 1;
            var key = (byte)(zeroBased / UserExtensions.StageGradePerGroup);
            long value;
            if (!uc.StageGrades.TryGetValue(key, out value))
                return UserStageGrade.None;

            // Example: gradeId 25 gives zeroBased 24, key 1 and bit offset (24 % 21) * 3 = 9, so
            // bits 9 to 11 hold the grade.
            var dataIndex = (zeroBased % UserExtensions.StageGradePerGroup) * UserExtensions.StageGradeBitCount;
            var gradeBits = ((value >> dataIndex) & UserExtensions.StageGradeBitMask);
            return (UserStageGrade)gradeBits;
        }

        /// <summary>
        /// Ids of 0 or below are ignored; a missing group starts from 0.
        /// </summary>
        public static void SetStageGrade(this TrackableUserContext uc, int gradeId, UserStageGrade grade)
        {
            if (gradeId <= 0)
                return;

            var zeroBased = gradeId - 1;
            var key = (byte)(zeroBased / UserExtensions.StageGradePerGroup);
            long prev;
            uc.StageGrades.TryGetValue(key, out prev);

            var dataIndex = (zeroBased % UserExtensions.StageGradePerGroup) * UserExtensions.StageGradeBitCount;
            var newGradeBits = (((long)grade) << dataIndex);
            var maskBits = ((long)UserExtensions.StageGradeBitMask << dataIndex);
            // Clears the 3 grade bits before ORing in the new ones; the grade must fit in 3 bits.
            var newData = (prev & ~maskBits) | newGradeBits;

            // The write is skipped when the packed value is unchanged.
            if (newData != prev)
                uc.StageGrades[key] = newData;
        }

        #endregion

        #region Post

        /// <summary>
        /// Stage grades take 3 bits each, so 21 of them use 63 bits of a long.
        /// </summary>
        private const byte StageGradeBitCount = 3;
        private const byte StageGradeBitMask = 0x7;
        private const int StageGradePerGroup = 21; // 21 * 3 <= 64

        /// <summary>
        /// Stores a post under the next post id and returns that id with whether it was stored.
        /// </summary>
        public static KeyValuePair<int, bool> GainPost(this TrackableUserContext uc, UserPost post)
        {
            // The id is consumed even when the post is rejected below, so rejected posts leave
            // gaps in post ids.
            var id = ++uc.User.LastPostId;

            // 지분 우편 수신 체크는 최종 수령에만 체크
            if (post.SenderUid != 0 &&
                uc.Posts.Count(x => x.Value.SenderUid == post.SenderUid) >= uc.User.GetGroupPostBoxSize())
            {
                return new KeyValuePair<int, bool>(id, false);
            }

            // Default times are filled in: the current time for sending and a fixed constant for
            // expiry.
            var sentTime = (post.SentTime == default(DateTime)) ? Clock.ServiceNow : post.SentTime;
            var expireTime = (post.ExpireTime == default(DateTime)) ? new DateTime(2079, 06, 06) : post.ExpireTime;

            // A null comment is stored as an empty string.
            uc.Posts.Add(id, new UserPost(post.SenderUid, post.SendReason, sentTime, expireTime, post.Type, post.Value, post.ValueExtra, post.Comment ?? "", post.CommentType, post.CommentValue));

            return new KeyValuePair<int, bool>(id, true);
        }

        /// <summary>
        /// Grants goods directly when allowed and within limits, otherwise mails them; true means
        /// granted directly, false means posted.
        /// </summary>
        public static bool GainGoodsOrPost(this TrackableUserContext uc, Goods goods, PostCommentType commentType = PostCommentType.None, int commentValue = 0)
        {
            // 보관함 체크는 하지 않음
            if (!goods.ShouldUseGainPost() &&
                uc.CheckGainGoods(goods) == ResultCode.Ok)
            {
                uc.GainGoods(goods);
                return true;
            }
            else
            {
                // Posted goods expire after one year.
                uc.GainPost(new UserPost(0, PostSendReason.Etc, default(DateTime), Clock.ServiceNow.AddYears(1), goods, null, commentType, commentValue));
                return false;
            }
        }

        #endregion

        #region Vip Level

        /// <summary>
        /// Sends the gifts of each VIP level passed on the way to goalLevel and returns them.
        /// </summary>
        public static List<Goods> VipLevelUp(this TrackableUserContext uc, short goalLevel)
        {
            var result = new List<Goods>();

            // Example: from VIP 2 to 4, gift lists at index 2 and 3 are sent, tagged with levels 3
            // and 4; a goal at or below the current level sends nothing.
            for (int i = uc.User.VipLevel; i < goalLevel; ++i)
            {
                // Levels beyond the configured gift table, or with a null entry, send nothing.
                var gifts = (i < GameRule.Data.VipLevelUpGifts.Count) ? GameRule.Data.VipLevelUpGifts[i] : null;
                if (gifts == null)
                    continue;

                foreach (var g in gifts)
                {
                    uc.GainPost(new UserPost(0, PostSendReason.VipLevelUp, default(DateTime), Clock.ServiceNow.AddYears(1), g, null, PostCommentType.VipLevel, i + 1));
                    result.Add(g);
                }
            }

            // The level is set to goalLevel even when it is lower than the current one.
            uc.User.VipLevel = goalLevel;

            return result;
        }

        #endregion

        public static UserTank GetUserTank(this TrackableUserContext uc)
        {
            // Looks up the main tank in the user's tanks by MainTankId.
            return uc.Tanks[uc.User.MainTankId];
        }

        public static Tank GetTank(this TrackableUserContext uc)
        {
            // Returns static table data for the main tank rather than the user's own tank state.
            return Tank.Table[uc.User.MainTankId];
        }

        public static IEnumerable<KeyValuePair<byte, UserTeam>> GetNormalTeams(this TrackableUserContext uc)
        {
            // Filtered lazily by GameRule's team-key classification.
            return uc.Teams.Where(t => GameRule.Data.IsNormalTeam(t.Key));
        }

        public static IEnumerable<KeyValuePair<byte, UserTeam>> GetEndlessTeams(this TrackableUserContext uc)
        {
            // Filtered lazily by GameRule's team-key classification.
            return uc.Teams.Where(t => GameRule.Data.IsEndlessTeam(t.Key));
        }

        public static void GainJackpotKey(this TrackableUserContext uc, int key)
        {
            int remaining = uc.User.JackpotKey + key;
            // Clamped to 0..JackpotKeyMax; example: 8 keys, max 10, gain 5 leaves 10.
            uc.User.JackpotKey = remaining.Clamp(0, GameRule.Data.JackpotKeyMax);
        }

        public static void SpendJackpotKey(this TrackableUserContext uc, int key)
        {
            int remaining = uc.User.JackpotKey - key;
            // Clamped at 0, so spending more keys than held leaves 0 rather than failing.
            uc.User.JackpotKey = remaining.Clamp(0, GameRule.Data.JackpotKeyMax);
        }

        public static void ClearFriendRewardCount(this TrackableUserContext uc)
        {
            // Only friends with a non-zero count are rewritten, and the list is snapshotted before
            // reassignment.
            foreach (var kp in uc.Friends.Where(f => f.Value.RewardCount > 0).ToList())
            {
                uc.Friends[kp.Key] = kp.Value.SetRewardCount(0);
            }
        }

        public static void ClearSpecialFriendRewardSendCount(this TrackableUserContext uc)
        {
            // The write happens only when the value is non-zero.
            if (uc.User.SpecialFriendRewardSendCount > 0)
                uc.User.SpecialFriendRewardSendCount = 0;
        }

        /// <summary>
        /// Adds experience, levelling up as many times as it covers, granting stamina per level and
        /// reporting levels gained to missions.
        /// </summary>
        public static void GainExp(this TrackableUserContext uc, int exp)
        {
            var levelBefore = uc.User.Level;
            var curExp = uc.User.Exp + exp;

            // Levels stop at UserLevel.Table.Count, and a level of 0 never advances.
            while (uc.User.Level > 0 && uc.User.Level < UserLevel.Table.Count)
            {
                // Each level's Exp is the amount needed to leave that level.
                var requiredExp = UserLevel.Table[EidHelper.MakeUserLevelId(uc.User.Level)].Exp;

                if (curExp < requiredExp)
                {
                    break;
                }

                ++uc.User.Level;

                // Example: level 3, exp 80, gain 50 gives 130; with 100 required it becomes level
                // 4 with 30 left, and stops if level 4 needs more than 30.
                curExp -= requiredExp;

                // 레벨업 보상
                uc.User.Stamina = (short)Math.Min(uc.User.Stamina + uc.User.GetStaminaMaxCount(), GameRule.Data.StaminaMax);
            }

            // At the top level leftover experience is dropped and stored as 0.
            uc.User.Exp = (uc.User.Level < UserLevel.Table.Count) ? curExp : 0;

            var addedUserLevel = uc.User.Level - levelBefore;
            // Missions get the number of levels gained as progress, not the new level.
            if (addedUserLevel > 0)
                uc.UpdateMission(MissionType.AchieveUserLevel, addedUserLevel);
        }
    }
}
