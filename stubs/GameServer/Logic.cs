// Stand-in for the game server's request handling: each request PqX gets its reply PrX built plainly (a new
// instance, fields left default; a request with no Pr type gets an empty success reply). The login flow gets what
// the client waits for (LoginTaskProcessor, MultiAuthProcessor, CreateScene, CreateNameDialog, LogoutTaskProcessor):
// the connect point, auth checks, a session and the user context at login ("not created yet" for a new account),
// the name check and the new user. A shop buy (by the game's own UserExtensions rules, paid in rubies), a gacha buy
// (the goods its product row lists, paid in rubies or fame), a cash product the store reported paid (for a payment
// prepared here), a due stamina refill, a comment, the locale and options, a day change, a team set, the main team (its
// leader the main character), a raise (by GameRule's cost and exp), a character's flag (lock), evolution (by its Character
// row), transcendence (by GameRule) and awakening (GameRule's cost, drawn by the Awakening table's PickWeight), a sale (by the
// table's sell prices), a craft from soul stones (by the table's stone count) and the takes and uses that TakeOrUse
// names change the user and send that change (PcUserContextChange); friends and posts in Logic.Friend.cs; coupons and the Dev tab in Logic.Dev.cs; the festivals (DynData) come from Festival.json;
// a new user with the tutorial ahead has the first NPC as friend.
// Accounts and users live in memory for the server's life.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Core.Message;
using Core.Utility;
using GameCommon.Data;
using GameCommon.Message;
using GameCommon.Model;
using GameCommon.Utility;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;
using Newtonsoft.Json.Bson;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    internal sealed class Account
    {
        public string Token;
        public string Name;
        public AuthType AuthType;
        public int Uid;
        public DateTime RegisterTime;
        public DateTime LastLoginTime;
        public LocaleCode Locale;
        public string Country;
        public TrackableUserContext User;
    }

    internal sealed partial class Logic
    {
        private const int Ok = (int)ResultCode.Ok;

        private static readonly Dictionary<string, Type> MessageTypes = typeof(MessageBase).Assembly.GetTypes()
            .Where(t => typeof(MessageBase).IsAssignableFrom(t) && !t.IsAbstract && Server.HasAlias(t))
            .GroupBy(t => t.Name)
            .ToDictionary(g => g.Key, g => g.First());

        private readonly Server _server;
        private readonly Dictionary<string, Account> _accountsByToken = new Dictionary<string, Account>();
        private readonly Dictionary<long, Account> _sessions = new Dictionary<long, Account>();
        private readonly Random _random = new Random();
        private readonly Dictionary<long, int> _preparedPayments = new Dictionary<long, int>();
        private int _lastUid;
        private int _lastGuest;

        public Logic(Server server, string resourcesPath)
        {
            _server = server;
            GameData.EnsureLoaded(resourcesPath);
        }

        public bool NewUserTutorialPending { get; set; } = true;

        public Action<TrackableUserContext> NewUserSetup { get; set; }

        public Answer Handle(Connection connection, MessageBase request)
        {
            var checkAuth = request as PqCheckAuth;
            if (checkAuth != null)
                return CheckAuth(checkAuth);
            var login = request as PqLogin;
            if (login != null)
                return Login(connection, login);
            var bind = request as PqBindSession;
            if (bind != null)
                return BindSession(connection, bind);
            var checkName = request as PqCheckCreateUserName;
            if (checkName != null)
                return new Answer(CheckName(checkName.Name));
            var create = request as PqCreateUser;
            if (create != null)
                return CreateUser(connection, create);
            if (request is PqUnregister)
                return Unregister(connection);
            if (request is PqQueryConnectPoint)
                return new Answer(Ok, new PrQueryConnectPoint { IsConnectable = true, ConnectPointDataHash = ConnectPointDataHash() });
            if (request is PqQueryConnectPointData)
                return new Answer(Ok, new PrQueryConnectPointData { ConnectAddrs = new[] { _server.Address }, Hash = ConnectPointDataHash() });
            var registerAuth = request as PqRegisterAuth;
            if (registerAuth != null)
                return new Answer(Ok, new PrRegisterAuth { AuthType = registerAuth.AuthType, CurrentUid = connection.Account == null ? 0 : connection.Account.Uid });
            var buy = request as PqBuyShopProduct;
            if (buy != null)
                return BuyShopProduct(connection.Account.User, buy);
            var gacha = request as PqBuyGacha;
            if (gacha != null)
                return BuyGacha(connection.Account.User, gacha);
            var prepare = request as PqBuyCashProductPrepare;
            if (prepare != null)
                return PrepareCashProduct(prepare);
            var cash = request as PqBuyCashProduct;
            if (cash != null)
                return BuyCashProduct(connection.Account.User, cash);
            var evolve = request as PqEvolveItem;
            if (evolve != null)
                return Evolve(connection.Account.User, evolve);
            var transcend = request as PqTranscendItem;
            if (transcend != null)
                return Transcend(connection.Account.User, transcend);
            var awaken = request as PqAwakenItem;
            if (awaken != null)
                return Awaken(connection.Account.User, awaken);
            var comment = request as PqSetComment;
            if (comment != null)
                return Change(connection.Account.User, uc => uc.User.Comment = comment.Comment);
            var locale = request as PqUpdateLocale;
            if (locale != null)
                return Change(connection.Account.User, uc => uc.User.Locale = locale.Locale);
            var config = request as PqUpdateConfig;
            if (config != null)
                return Change(connection.Account.User, uc => uc.User.UserConfigFlag = config.UserConfigFlag);
            if (request is PqRefillStamina || request is PqRefillRaidStamina)
                return Refill(connection.Account.User, request is PqRefillRaidStamina);
            var flag = request as PqSetItemFlag;
            if (flag != null)
                return Change(connection.Account.User, uc => uc.Items[flag.TargetItemId] = uc.Items[flag.TargetItemId] with { Flag = flag.Flag });
            var sell = request as PqSellItem;
            if (sell != null)
                return SellItems(connection.Account.User, sell);
            var craft = request as PqCraftingSoulStone;
            if (craft != null)
                return Craft(connection.Account.User, craft);
            var setTeam = request as PqSetTeam;
            if (setTeam != null)
                return Change(connection.Account.User, uc => uc.Teams[setTeam.TeamId] = new UserTeam(setTeam.Name, setTeam.Members));
            var mainTeam = request as PqSetMainTeam;
            if (mainTeam != null)
                return Change(connection.Account.User, uc => { uc.User.MainTeamId = mainTeam.TeamId; uc.User.MainItemId = uc.Teams[mainTeam.TeamId].Member0; });
            var raise = request as PqRaiseItem;
            if (raise != null)
                return RaiseItem(connection.Account.User, raise);
            if (request is PqProcessDayChange)
                return Change(connection.Account.User, DayChange);
            var dynData = request as PqGetDynData;
            if (dynData != null && dynData.DataId == DynDataId.Festival)
                return new Answer(Ok, new PrGetDynData { DataId = DynDataId.Festival, Hash = Djb2Hash.GetPositiveHash(GameData.Festivals), Data = GameData.Festivals });
            var friend = HandleFriend(connection, request);
            if (friend != null)
                return friend;
            var content = HandleContent(connection, request);
            if (content != null)
                return content;
            var adventure = HandleAdventure(connection, request);
            if (adventure != null)
                return adventure;
            var dev = HandleDev(connection, request);
            if (dev != null)
                return dev;
            var tutorial = HandleTutorial(connection, request);
            if (tutorial != null)
                return tutorial;
            var guild = HandleGuild(connection, request);
            if (guild != null)
                return guild;
            var friendRaid = HandleFriendRaid(connection, request);
            if (friendRaid != null)
                return friendRaid;
            var reward = HandleReward(connection, request);
            if (reward != null)
                return reward;
            var taken = TakeOrUse(connection.Account, request);
            if (taken != null)
                return taken;
            return Plain(request);
        }

        public void Logout(Connection connection)
        {
            connection.Account = null;
        }

        // The plain reply: PqX -> a new PrX.
        private static Answer Plain(MessageBase request)
        {
            var name = request.GetType().Name;
            Type replyType;
            if (name.StartsWith("Pq") && MessageTypes.TryGetValue("Pr" + name.Substring(2), out replyType))
                return new Answer(Ok, (MessageBase)Activator.CreateInstance(replyType));
            return new Answer(Ok);
        }

        // The product asked for, by the game's own buy rules (UserExtensions: condition, price, first-free use, gain).
        private Answer BuyShopProduct(TrackableUserContext uc, PqBuyShopProduct request)
        {
            var product = ShopProduct.Table.TryGet(request.ProductId);
            if (product == null)
                return new Answer((int)ResultCode.ParameterFail);
            var code = uc.CheckBuyCondition(product, request.Parameter);
            var price = uc.GetProductPrice(product);
            if (code == ResultCode.Ok && product.PaymentOption == ShopProductPaymentOption.Ruby && uc.User.GetRuby() < price)
                code = ResultCode.NotEnoughRuby;
            if (code != ResultCode.Ok)
                return new Answer((int)code);
            return Change(uc, u =>
            {
                if (u.HasFirstFreeProduct(product))
                    u.UseFirstFreeProduct(product);
                else if (product.PaymentOption == ShopProductPaymentOption.Ruby)
                    u.SpendRuby(price);
                u.GainShopProduct(product, request.Parameter);
            });
        }

        // The evolution asked for: the item becomes its Character row's evolution target, for the row's cost, and the
        // materials named go.
        private Answer Evolve(TrackableUserContext uc, PqEvolveItem request)
        {
            UserItem item;
            if (!uc.Items.TryGetValue(request.TargetItemId, out item) || item.Character.EvolutionTarget == null)
                return new Answer((int)ResultCode.ParameterFail);
            return Change(uc, u =>
            {
                u.User.Gold -= item.Character.EvolutionCost;
                foreach (var id in request.MaterialItemIds)
                    u.RemoveItem(id);
                u.Items[request.TargetItemId] = item with { CharacterId = item.Character.EvolutionTarget.Id };
            });
        }

        // The transcendence asked for: the materials named go for their GameRule price, and their experience (as the client
        // expects it, GameRule's without the great-success chance) and power level go to the item.
        private Answer Transcend(TrackableUserContext uc, PqTranscendItem request)
        {
            UserItem target;
            if (!uc.Items.TryGetValue(request.TargetItemId, out target))
                return new Answer((int)ResultCode.ParameterFail);
            var rule = GameRule.Data;
            var reply = new PrTranscendItem();
            var answer = new Answer(Ok, reply);
            answer.Extras.AddRange(Change(uc, u =>
            {
                var item = target;
                foreach (var id in request.MaterialItemIds)
                {
                    var material = u.Items[id];
                    reply.GainedExp += rule.CanBeTranscendenceSuperSuccess(target, material) ? rule.TranscendenceLevelExp * (material.Transcendence + 1) : rule.TranscendenceExp[0];
                    u.User.Gold -= rule.GetTranscendencePrice(target, material);
                    item = item.GainPowerLevel(material.PowerLevel);
                    u.RemoveItem(id);
                }
                u.Items[request.TargetItemId] = item.GainTranscendenceExp(reply.GainedExp);
            }).Extras);
            return answer;
        }

        // The awakening asked for, in the slot named: one of the Awakening table drawn by its rows' PickWeight, for the
        // GameRule cost; the materials named go.
        private Answer Awaken(TrackableUserContext uc, PqAwakenItem request)
        {
            UserItem item;
            if (!uc.Items.TryGetValue(request.TargetItemId, out item))
                return new Answer((int)ResultCode.ParameterFail);
            var pick = _random.Next(Awakening.Table.Values.Sum(a => a.PickWeight));
            var reply = new PrAwakenItem { AwakeningId = Awakening.Table.Values.First(a => (pick -= a.PickWeight) < 0).Id };
            var answer = new Answer(Ok, reply);
            answer.Extras.AddRange(Change(uc, u =>
            {
                u.User.Gold -= GameRule.Data.GetCharacterAwakeningCost(item.CharacterId);
                foreach (var id in request.MaterialItemIds)
                    u.RemoveItem(id);
                u.Items[request.TargetItemId] = item.SetAwakeningId(request.SlotId, reply.AwakeningId);
            }).Extras);
            return answer;
        }

        // The characters sold: out of the user, with the gold and medals of their table rows (Character.SellGold, SellMedal).
        private Answer SellItems(TrackableUserContext uc, PqSellItem request)
        {
            var sold = request.TargetItemIds.Where(uc.Items.ContainsKey).ToList();
            var reply = new PrSellItem { Gold = sold.Sum(id => uc.Items[id].Character.SellGold), Medal = sold.Sum(id => uc.Items[id].Character.SellMedal) };
            var answer = new Answer(Ok, reply);
            answer.Extras.AddRange(Change(uc, u =>
            {
                sold.ForEach(id => u.RemoveItem(id));
                u.GainGoods(Goods.Gold(reply.Gold));
                u.GainGoods(Goods.Medal(reply.Medal));
            }).Extras);
            return answer;
        }

        // The character of the soul stones asked for, made from the stones its row requires (SoulStone.Required).
        private Answer Craft(TrackableUserContext uc, PqCraftingSoulStone request)
        {
            var row = SoulStone.Table.TryGet(request.SoulStoneId);
            var stone = uc.GetSoulStone(request.SoulStoneId);
            if (row == null || stone == null || stone.Count < row.Required)
                return new Answer((int)ResultCode.NotEnoughSoulStone);
            var characterId = EidHelper.GetCharacterIdFromSoulStoneId(row.Id);
            var answer = new Answer(Ok, new PrCraftingSoulStone { Character = characterId });
            answer.Extras.AddRange(Change(uc, u =>
            {
                u.GainSoulStone(row.Id, (short)-row.Required);
                u.GainItem(characterId);
            }).Extras);
            return answer;
        }

        // The raise asked for by the game's own rules (GameRule's cost and gained exp, as the client foresees them), no luck
        // bonus: the gold spent, the materials gone, the target's exp and power level gained.
        private Answer RaiseItem(TrackableUserContext uc, PqRaiseItem request)
        {
            var ids = request.MaterialItemIds ?? new List<int>();
            UserItem item;
            if (!uc.Items.TryGetValue(request.TargetItemId, out item) || ids.Count == 0 || ids.Contains(request.TargetItemId)
                || ids.Any(id => !uc.Items.ContainsKey(id) || uc.IsItemInTeam(id) || uc.Items[id].IsProtected))
                return new Answer((int)ResultCode.ParameterFail);
            var rule = GameRule.Data;
            var desc = item.GetDescriptor();
            var cost = 0;
            foreach (var material in ids.Select(id => uc.Items[id]))
            {
                var materialDesc = material.GetDescriptor();
                cost += rule.GetCharacterRaiseCost(desc, uc.Items[request.TargetItemId].Level) + rule.CharacterRaisePowerLevelCost * material.PowerLevel;
                var exp = rule.GetCharacterRaiseGainExp(desc, materialDesc, rule.GetCharacterLevelAccumExp(materialDesc.ExpTableId, material.Level) + material.Exp);
                item = exp > 0 ? item.GainExp(exp) : item;
                item = material.PowerLevel > 0 ? item.GainPowerLevel(material.PowerLevel) : item;
            }
            if (uc.User.Gold < cost)
                return new Answer((int)ResultCode.NotEnoughGold);
            return Change(uc, u =>
            {
                u.User.Gold -= cost;
                ids.ForEach(id => u.RemoveItem(id));
                u.Items[request.TargetItemId] = item;
            }, new PrRaiseItem());
        }

        // What a take or use request names, put in the user: the ruby maker's rubies (GetRubyMakeCount) and the grow package
        // reward of RewardIndex (GameRule) as posts, the ticket post used for the name or character, a jackpot box of the
        // festival (Festival.json), bought for the product's keys with an item drawn (Logic.Reward.cs).
        private Answer TakeOrUse(Account account, MessageBase request)
        {
            var grow = request as PqTakeGrowPackageReward;
            var name = request as PqUseNameTicket;
            var pick = request as PqUseCharacterPickTicket;
            var jackpot = request as PqBuyJackpotBox;
            if (request is PqTakeRubyMakerResult)
                return Change(account.User, uc =>
                {
                    uc.GainPost(new UserPost(0, PostSendReason.Etc, default(DateTime), default(DateTime), Goods.Ruby(uc.User.GetRubyMakeCount())));
                    uc.User.LastRubyMadeTime = Clock.ServiceNow;
                });
            if (grow != null)
                return Change(account.User, uc =>
                {
                    var rule = GameRule.Data;
                    var reward = grow.RewardIndex > 0 ? rule.GrowPackageRewards[grow.RewardIndex - 1] : rule.GrowPackageBuyReward;
                    uc.GainPost(new UserPost(0, PostSendReason.Etc, default(DateTime), default(DateTime), reward));
                    uc.User.GrowPackageRewardProgress |= (short)(1 << (grow.RewardIndex + 1));
                });
            if (name != null)
                return Change(account.User, uc =>
                {
                    uc.User.Name = name.NewName;
                    uc.Posts.Remove(name.PostId);
                });
            if (pick != null)
                return Change(account.User, uc =>
                {
                    uc.GainItem(pick.CharacterId);
                    uc.Posts.Remove(pick.PostId);
                });
            var box = GameData.JackpotBox;
            if (request is PqGetJackpotBoxInfo && box != null)
                return new Answer(Ok, new PrGetJackpotBoxInfo { JackpotBoxInfos = new List<JackpotBoxInfo> { new JackpotBoxInfo { DisplayOrder = 1, JackpotBoxId = 1, RemainingCount = JackpotBoxCount(box) } } });
            if (jackpot == null || box == null)
                return null;
            var item = DrawJackpotBox(box);
            return Change(account.User, uc =>
            {
                uc.SpendJackpotKey(ShopProduct.Table[jackpot.ProductId].Price);
                uc.GainGoodsOrPost(item);
            }, new PrBuyJackpotBox { Item = item });
        }

        // A gacha product asked for, by the same buy rules, paid in rubies or fame for each draw: it gives for each draw the
        // goods its row lists (PackageItems), no draw chances of its own.
        private Answer BuyGacha(TrackableUserContext uc, PqBuyGacha request)
        {
            var product = ShopProduct.Table.TryGet(request.ProductId);
            if (product == null || !product.IsGacha() || request.Count <= 0)
                return new Answer((int)ResultCode.ParameterFail);
            var code = uc.CheckBuyCondition(product, 0, request.Count);
            var price = uc.GetProductPrice(product) * request.Count;
            if (code == ResultCode.Ok && product.PaymentOption == ShopProductPaymentOption.Ruby && uc.User.GetRuby() < price)
                code = ResultCode.NotEnoughRuby;
            if (code == ResultCode.Ok && product.PaymentOption == ShopProductPaymentOption.Fame && uc.User.Fame < price)
                code = ResultCode.NotEnoughFame;
            if (code != ResultCode.Ok)
                return new Answer((int)code);
            var goods = TutorialGachaGoods(uc, product) ?? Enumerable.Repeat(product.GetPackageItems(uc), request.Count).SelectMany(g => g).ToList();
            return Change(uc, u =>
            {
                if (u.HasFirstFreeProduct(product))
                    u.UseFirstFreeProduct(product);
                else if (product.PaymentOption == ShopProductPaymentOption.Ruby)
                    u.SpendRuby(price);
                else
                    u.User.Fame -= price;
                u.GainShopProduct(product);
                goods.ForEach(u.GainGoods);
            }, new PrBuyGacha { GoodsList = goods });
        }

        // A store payment about to start for a cash product: its transaction id.
        private Answer PrepareCashProduct(PqBuyCashProductPrepare request)
        {
            var product = ShopProduct.Table.TryGet(request.ProductId);
            if (product == null || product.PaymentOption != ShopProductPaymentOption.Cash)
                return new Answer((int)ResultCode.ParameterFail);
            lock (_preparedPayments)
            {
                var tid = _preparedPayments.Count + 1L;
                _preparedPayments[tid] = request.ProductId;
                return new Answer(Ok, new PrBuyCashProductPrepare { Tid = tid });
            }
        }

        // A cash product that the store reported paid, for a transaction prepared here for that product (once): the product by
        // the game's rules (GainShopProduct), its VIP points and the VIP levels they reach (GameRule, VipLevelUp).
        private Answer BuyCashProduct(TrackableUserContext uc, PqBuyCashProduct request)
        {
            int productId;
            lock (_preparedPayments)
            {
                if (!_preparedPayments.TryGetValue(request.Tid, out productId) || productId != request.ProductId || string.IsNullOrEmpty(request.ReceiptKey))
                    return new Answer((int)ResultCode.ParameterFail);
                _preparedPayments[request.Tid] = 0;
            }
            var product = ShopProduct.Table[productId];
            var reply = new PrBuyCashProduct();
            return Change(uc, u =>
            {
                u.GainShopProduct(product);
                u.User.VipPoint += product.VipPoint;
                var level = GameRule.Data.CalcVipLevel(u.User.VipPoint);
                reply.VipLevelUpCount = Math.Max(0, level - u.User.VipLevel);
                if (reply.VipLevelUpCount > 0)
                    reply.VipLevelUpRewards = u.VipLevelUp(level);
            }, reply);
        }

        // The refill the client asks for when one is due: a point for each refill period (GameRule) passed since the user's
        // refill time, up to the max (as the client counts them for its refill notice, NotificationManager).
        private Answer Refill(TrackableUserContext uc, bool raid)
        {
            var user = uc.User;
            var period = raid ? GameRule.Data.RaidStaminaRefillPeriod : GameRule.Data.StaminaRefillPeriod;
            var last = raid ? user.RaidStaminaRefillTime : user.StaminaRefillTime;
            var stamina = raid ? user.RaidStamina : user.Stamina;
            var max = raid ? user.GetRaidStaminaMaxCount() : user.GetStaminaMaxCount();
            var count = (int)((Clock.ServiceNow - last).Ticks / period.Ticks);
            if (count <= 0 || stamina >= max)
                return new Answer(Ok);
            var value = (short)Math.Min(max, stamina + count);
            var time = last + TimeSpan.FromTicks(period.Ticks * count);
            return Change(uc, u =>
            {
                if (raid)
                {
                    u.User.RaidStamina = value;
                    u.User.RaidStaminaRefillTime = time;
                }
                else
                {
                    u.User.Stamina = value;
                    u.User.StaminaRefillTime = time;
                }
            });
        }

        // A change of the user, sent before the reply (if any) as its PcUserContextChange (the tracker of that change).
        private Answer Change(TrackableUserContext uc, Action<TrackableUserContext> change, MessageBase reply = null)
        {
            var tracker = new TrackableUserContextTracker();
            uc.Tracker = tracker;
            try
            {
                change(uc);
            }
            finally
            {
                uc.Tracker = null;
            }
            var answer = new Answer(Ok, reply);
            answer.Extras.Add(new PcUserContextChange { UserContextChange = _server.Serialize(tracker) });
            return answer;
        }

        // Same as ServerEndPointData's hash of its address list, so that the client keeps this server's address.
        private int ConnectPointDataHash()
        {
            return Djb2Hash.GetPositiveHash(_server.Address);
        }

        // The guest auth service's sign-up: a new account with its token.
        public Account SignUpGuest()
        {
            lock (_accountsByToken)
            {
                var account = NewAccount(Guid.NewGuid().ToString("N"), AuthType.Guest);
                account.Name = "Guest" + (++_lastGuest);
                return account;
            }
        }

        // The simple auth service: the login id is the token.
        public Account SimpleAuth(string loginId)
        {
            lock (_accountsByToken)
            {
                Account account;
                if (!_accountsByToken.TryGetValue(loginId, out account))
                {
                    account = NewAccount(loginId, AuthType.Simple);
                    account.Name = loginId;
                }
                return account;
            }
        }

        private Account NewAccount(string token, AuthType authType)
        {
            var account = new Account { Token = token, AuthType = authType, Name = token, RegisterTime = DateTime.UtcNow };
            _accountsByToken[token] = account;
            return account;
        }

        private Account FindAccount(string token)
        {
            Account account;
            lock (_accountsByToken)
                return token != null && _accountsByToken.TryGetValue(token, out account) ? account : null;
        }

        private Answer CheckAuth(PqCheckAuth request)
        {
            var uidMap = new Dictionary<AuthType, int>();
            if (request.AuthMap != null)
            {
                foreach (var pair in request.AuthMap)
                {
                    var account = FindAccount(pair.Value);
                    uidMap[pair.Key] = account != null && account.User != null ? account.Uid : 0;
                }
            }
            return new Answer(Ok, new PrCheckAuth { UidMap = uidMap });
        }

        private Answer Login(Connection connection, PqLogin request)
        {
            if (string.IsNullOrEmpty(request.AuthToken))
                return new Answer((int)ResultCode.AuthenticationFail);

            Account account;
            lock (_accountsByToken)
            {
                account = FindAccount(request.AuthToken) ?? NewAccount(request.AuthToken, request.AuthType);
                if (account.Uid == 0)
                    account.Uid = ++_lastUid;
            }
            account.Locale = request.Locale;
            // A device that reports no country: the country of the locale chosen.
            account.Country = string.IsNullOrEmpty(request.Country) ? request.Locale.ToKeyString().Split('-').Last() : request.Country;
            var lastLogin = account.LastLoginTime;
            account.LastLoginTime = DateTime.UtcNow;

            long sessionToken;
            do
                sessionToken = (long)(_random.NextDouble() * long.MaxValue);
            while (sessionToken == 0 || _sessions.ContainsKey(sessionToken));
            _sessions[sessionToken] = account;
            connection.Account = account;

            Server.Logger.InfoFormat("Login uid={0} name={1} user={2}", account.Uid, account.Name, account.User == null ? "not created" : account.User.User.Name);
            return new Answer(Ok, new PrLogin
            {
                SessionToken = sessionToken,
                AuthId = account.Token,
                AuthLoginId = account.Token,
                AuthName = account.Name,
                Uid = account.Uid,
                UserContext = account.User == null ? null : _server.Serialize(account.User),
                RegisterTime = account.RegisterTime,
                LastLoginTime = lastLogin,
                IsDayChanged = lastLogin.Date != account.LastLoginTime.Date,
                DynDataDigests = new List<DynDataDigest> { new DynDataDigest { DataId = DynDataId.Festival, Hash = Djb2Hash.GetPositiveHash(GameData.Festivals) } },
            });
        }

        private Answer BindSession(Connection connection, PqBindSession request)
        {
            Account account;
            if (!_sessions.TryGetValue(request.SessionToken, out account) || account.Uid == 0)
                return new Answer((int)ResultCode.SessionNotFound);
            connection.Account = account;
            return new Answer(Ok, new PrBindSession());
        }

        private int CheckName(string name)
        {
            var rule = GameRule.Data;
            if (NameChecker.Check(name, rule.UserNameMinLength, rule.UserNameMaxLength) != NameChecker.Result.Ok)
                return (int)ResultCode.UserNameInvalid;
            lock (_accountsByToken)
            {
                if (_accountsByToken.Values.Any(a => a.User != null && a.User.User.Name == name))
                    return (int)ResultCode.UserNameDuplicate;
            }
            return Ok;
        }

        private Answer CreateUser(Connection connection, PqCreateUser request)
        {
            var account = connection.Account;
            if (account == null)
                return new Answer((int)ResultCode.SessionNotFound);
            if (account.User != null)
                return new Answer((int)ResultCode.Fail);
            var initials = GameRule.Data.CharacterInitials;
            if (request.CharacterInitialId < 1 || request.CharacterInitialId > initials.Length)
                return new Answer((int)ResultCode.ParameterFail);
            var code = CheckName(request.Name);
            if (code != Ok)
                return new Answer(code);

            account.User = NewUser(account, request.Name, initials[request.CharacterInitialId - 1], request.UserConfigFlag);
            if (NewUserSetup != null)
                NewUserSetup(account.User);
            Server.Logger.InfoFormat("CreateUser uid={0} name={1}", account.Uid, request.Name);
            return new Answer(Ok, new PrCreateUser { UserContext = _server.Serialize(account.User) });
        }

        // A new user with the offline user's permission (Admin, OfflineHelper) and the starter values of GameRule: gold, ruby,
        // stamina, comment, tank, the chosen starter characters in team 1 and the other teams of the rank's team count
        // (GameRule) empty, and the missions of its rank (ReplaceAllMissions).
        private TrackableUserContext NewUser(Account account, string name, int[] characterIds, UserConfigFlag configFlag)
        {
            var rule = GameRule.Data;
            var now = Clock.ServiceNow;
            var uc = new TrackableUserContext();
            var user = uc.User;
            user.Name = name;
            user.Permission = UserPermission.Admin;
            user.Rank = 1;
            user.Level = 1;
            user.Gold = rule.GoldInitial;
            user.RubyEvent = rule.RubyInitial;
            user.VipLevel = rule.VipLevelInitial;
            user.JackpotKey = rule.JackpotKeyInitial;
            user.Stamina = (short)rule.StaminaBaseCount;
            user.StaminaRefillTime = now;
            user.RaidStamina = (short)rule.RaidStaminaBaseCount;
            user.RaidStaminaRefillTime = now;
            user.DayChangeTime = now;
            user.Comment = rule.CommentInitial;
            user.DesiredFriendRewardSetting = rule.DesiredFriendRewardDefaultSetting;
            user.Tutorial = NewUserTutorialPending ? UserTutorial.None : Enum.GetValues(typeof(UserTutorial)).Cast<UserTutorial>().Aggregate((a, b) => a | b);
            user.UserConfigFlag = configFlag;
            user.Locale = account.Locale;
            user.RegisterCountry = account.Country;
            user.MainTankId = rule.TankInitial;
            uc.Tanks.Add(rule.TankInitial, new UserTank(0, 0));

            var members = new int[4];
            for (int i = 0; i < characterIds.Length; ++i)
            {
                var itemId = uc.GainItem(characterIds[i]).Key;
                if (i < members.Length)
                    members[i] = itemId;
            }
            user.MainItemId = members[0];
            uc.Teams.Add(1, new UserTeam(string.Empty, members));
            for (byte teamId = 2; teamId <= user.GetTeamMaxCount(); ++teamId)
                uc.Teams.Add(teamId, new UserTeam(string.Empty, new int[4]));
            uc.SetEndlessTeamCount(user.GetTeamMaxCount());
            user.MainTeamId = 1;
            uc.ReplaceAllMissions();
            if (NewUserTutorialPending)
                uc.Friends.Add(Npc.GetUidFromId(Npc.Table.Keys.Min()), new UserFriend(new DateTime(2000, 1, 1), 0, now, 0));
            return uc;
        }

        private Answer Unregister(Connection connection)
        {
            var account = connection.Account;
            if (account != null)
            {
                lock (_accountsByToken)
                    _accountsByToken.Remove(account.Token);
                foreach (var session in _sessions.Where(s => s.Value == account).Select(s => s.Key).ToList())
                    _sessions.Remove(session);
                connection.Account = null;
            }
            return new Answer(Ok);
        }
    }

    // The game's tables, read from 001_Assets/Resources through the game's own DataLoader (the server has no Unity).
    internal static class GameData
    {
        private static readonly object Gate = new object();

        // The festivals (DynData "Festival"): Festival.json, BSON and deflated as DynDataManager reads it.
        public static byte[] Festivals { get; private set; }

        // The first jackpot box festival of Festival.json, or null.
        public static FestivalJackpotBox JackpotBox { get; private set; }

        // The festivals of Festival.json (the visit festival of a day change).
        public static FestivalManager FestivalManager { get; private set; }

        public static void EnsureLoaded(string resourcesPath)
        {
            lock (Gate)
            {
                var root = resourcesPath ?? FindResources(Directory.GetCurrentDirectory()) ?? FindResources(AppContext.BaseDirectory);
                if (root == null)
                    throw new DirectoryNotFoundException("001_Assets/Resources not found");
                if (Festivals == null)
                {
                    var festivals = JArray.Parse(File.ReadAllText(Path.Combine(root, "Festival.json")));
                    Festivals = Pack(festivals);
                    var manager = new FestivalManager();
                    manager.SetData(festivals);
                    JackpotBox = manager.Festivals.OfType<FestivalJackpotBox>().FirstOrDefault();
                    FestivalManager = manager;
                }
                if (GameRule.Data != null && Character.Table != null)
                    return;
                var loader = new DataLoader
                {
                    OnLoad = name =>
                    {
                        var path = Path.Combine(root, name + ".json");
                        return File.Exists(path) ? Tuple.Create<object, object>(File.ReadAllText(path), null) : null;
                    },
                    OnError = (name, e) => Server.Logger.ErrorFormat("DataLoader({0}): {1}", name, e.Message),
                };
                if (!loader.Load(false))
                    throw new InvalidDataException("Game data failed to load from " + root);
            }
        }

        private static byte[] Pack(JToken data)
        {
            using (var stream = new MemoryStream())
            {
                using (var deflater = new DeflaterOutputStream(stream) { IsStreamOwner = false })
                using (var bson = new BsonWriter(deflater))
                    data.WriteTo(bson);
                return stream.ToArray();
            }
        }

        private static string FindResources(string dir)
        {
            for (; dir != null; dir = Path.GetDirectoryName(dir))
            {
                var candidate = Path.Combine(dir, "001_Assets", "Resources");
                if (Directory.Exists(candidate))
                    return candidate;
            }
            return null;
        }
    }
}
