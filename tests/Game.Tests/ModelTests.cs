/*
 * Each test builds model objects in memory, copies them through RoundTrip with the game's
 * serializer, and asserts on the copies or on the user's balances.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GameCommon.Data;
using GameCommon.Message;
using GameCommon.Model;
using Xunit;

namespace Game.Tests
{
    // The shared model: messages and user-context changes through the game's own serializer, and the rules on the user.
    public class ModelTests
    {
        /// <summary>
        /// Serializes value into a memory stream and reads it back as T. The into argument goes to
        /// Deserialize as the object to read into and is left default when none is given. The
        /// position is reset to 0 because writing leaves it at the end of the stream.
        /// </summary>
        private static T RoundTrip<T>(T value, T into = default(T))
        {
            var model = new GameCommonSerializer();
            using (var stream = new MemoryStream())
            {
                model.Serialize(stream, value);
                stream.Position = 0;
                return (T)model.Deserialize(stream, into, typeof(T));
            }
        }

        [Fact]
        public void MessageWithGoodsListRoundTrips()
        {
            var reply = new PrBuyGacha { GoodsList = new List<Goods> { Goods.Character(110011), Goods.Gold(500), Goods.SoulStone(50005521, 3) } };

            var back = RoundTrip(reply);

            Assert.Equal(reply.GoodsList, back.GoodsList);
        }

        [Fact]
        public void UserContextChangeRecordedByTrackerAppliesToAnotherCopy()
        {
            var server = new TrackableUserContext();
            server.User.Name = "Tester";
            server.User.Gold = 100;
            server.Items.Add(1, new UserItem { CharacterId = 110011, Level = 1 });
            // The client copy is taken before the tracker is attached, so only the changes made
            // below are recorded, and those must reach it.
            var client = RoundTrip(server);

            server.Tracker = new TrackableUserContextTracker();
            server.User.Gold = 250;
            server.Items[1] = server.Items[1].SetLevelAndExp(5, 10);
            server.Items.Add(2, new UserItem { CharacterId = 110021, Level = 1 });
            Assert.True(server.Changed);

            // The recorded tracker goes through the serializer into a fresh tracker, and that
            // copy, not the original, is applied to the client.
            var change = RoundTrip(server.Tracker, new TrackableUserContextTracker());
            change.ApplyTo(client);

            Assert.Equal(250, client.User.Gold);
            Assert.Equal(server.Items[1], client.Items[1]);
            Assert.Equal(server.Items[2], client.Items[2]);
            Assert.Equal(server.Items.Count, client.Items.Count);
        }

        [Fact]
        public void SpendRubyTakesCashFirstAndRefusesWhatTheUserHasNot()
        {
            var uc = new TrackableUserContext();
            uc.User.RubyCash = 30;
            uc.User.RubyEvent = 20;

            // 51 is more than the 30 + 20 = 50 held, so the spend fails and neither balance moves;
            // 40 then takes all 30 cash and 10 of the event rubies.
            Assert.False(uc.SpendRuby(51));
            Assert.Equal(30, uc.User.RubyCash);
            Assert.Equal(20, uc.User.RubyEvent);

            Assert.True(uc.SpendRuby(40));
            Assert.Equal(0, uc.User.RubyCash);
            Assert.Equal(10, uc.User.RubyEvent);
        }
    }
}
