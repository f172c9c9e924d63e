/*
 * Converts a change set recorded against IUserData properties into a flat protobuf-net message,
 * and back again. The outbound implicit operator walks the tracker's ChangeMap, matches each
 * changed property by name, and stores its NewValue in the same-named surrogate field inside an
 * EnvelopedObject. Fields for properties that did not change stay null, and protobuf-net writes no
 * data for null members. The inbound operator turns each non-null field back into a ChangeMap
 * entry, keyed by the PropertyInfo from TrackableUserData.PropertyTable and carrying only the new
 * value. For one property, the field name, its ProtoMember tag, its switch label and its restore
 * line must all stay in step; otherwise that property's change is lost in one direction.
 */
using System.Collections.Generic;
using System.Reflection;
using TrackableData;
using ProtoBuf;
using System;

namespace GameCommon.Model
{
    /// <summary>
    /// A wire form of a user-data change set with one optional slot per tracked property, tagged 1
    /// through 63 in declaration order. The EnvelopedObject wrapper is what lets a null field mean
    /// "unchanged" while a present envelope can still hold a default value. For example, Gold
    /// changed to 0 arrives as a non-null envelope whose Value is 0, which a bare int field could
    /// not tell apart from "not sent". Protobuf identifies members by tag number, so changing an
    /// existing tag breaks reading of data already serialized under the old numbering.
    /// </summary>
    [ProtoContract]
    public class TrackableUserDataTrackerSurrogate
    {
        /// <summary>
        /// Tag 1. String-typed slots may carry a null Value inside a non-null envelope, which
        /// records that the property was changed to null.
        /// </summary>
        [ProtoMember(1)]
        public EnvelopedObject<string> Name;
        [ProtoMember(2)]
        public EnvelopedObject<string> EncPhotoUrl;
        /// <summary>
        /// Carries a UserPermission value. The outbound cast requires the boxed NewValue to be that
        /// exact type.
        /// </summary>
        [ProtoMember(3)]
        public EnvelopedObject<UserPermission> Permission;
        [ProtoMember(4)]
        public EnvelopedObject<int> LastItemId;
        [ProtoMember(5)]
        public EnvelopedObject<int> LastPostId;
        /// <summary>
        /// Stamina is a short, so the tracked property must box as a short; a boxed int here would
        /// fail the unboxing cast in the outbound operator.
        /// </summary>
        [ProtoMember(6)]
        public EnvelopedObject<short> Stamina;
        /// <summary>
        /// DateTime slots round-trip through protobuf-net's own DateTime handling; the conversion
        /// code itself copies them unchanged.
        /// </summary>
        [ProtoMember(7)]
        public EnvelopedObject<DateTime> StaminaRefillTime;
        [ProtoMember(8)]
        public EnvelopedObject<short> RaidStamina;
        [ProtoMember(9)]
        public EnvelopedObject<DateTime> RaidStaminaRefillTime;
        /// <summary>
        /// Tag 10. A change to Gold of any amount, including 0 or a negative number, is carried as
        /// a present envelope.
        /// </summary>
        [ProtoMember(10)]
        public EnvelopedObject<int> Gold;
        [ProtoMember(11)]
        public EnvelopedObject<int> RubyCash;
        [ProtoMember(12)]
        public EnvelopedObject<int> RubyEvent;
        [ProtoMember(13)]
        public EnvelopedObject<int> Fame;
        [ProtoMember(14)]
        public EnvelopedObject<int> Medal;
        [ProtoMember(15)]
        public EnvelopedObject<int> JackpotKey;
        [ProtoMember(16)]
        public EnvelopedObject<short> Rank;
        /// <summary>
        /// Level and Exp are int slots, while Rank just above is a short; each envelope type must
        /// match the property's declared type exactly for the casts to succeed.
        /// </summary>
        [ProtoMember(17)]
        public EnvelopedObject<int> Level;
        [ProtoMember(18)]
        public EnvelopedObject<int> Exp;
        [ProtoMember(19)]
        public EnvelopedObject<short> VipLevel;
        [ProtoMember(20)]
        public EnvelopedObject<int> VipPoint;
        [ProtoMember(21)]
        public EnvelopedObject<int> TotalMoneySpent;
        [ProtoMember(22)]
        public EnvelopedObject<int> MaxStage;
        [ProtoMember(23)]
        public EnvelopedObject<int> SuperiorMaxStage;
        [ProtoMember(24)]
        public EnvelopedObject<int> MainStage;
        /// <summary>
        /// The first byte-typed slot. Byte slots (MainTeamId, MissionReplaceCount, the festival
        /// progress counters, the group sizes, AccountType and others) need a boxed byte, not a
        /// boxed int.
        /// </summary>
        [ProtoMember(25)]
        public EnvelopedObject<byte> MainTeamId;
        [ProtoMember(26)]
        public EnvelopedObject<int> MainItemId;
        [ProtoMember(27)]
        public EnvelopedObject<int> SecondaryItemId;
        [ProtoMember(28)]
        public EnvelopedObject<int> MainTankId;
        [ProtoMember(29)]
        public EnvelopedObject<DateTime> LastRubyMadeTime;
        [ProtoMember(30)]
        public EnvelopedObject<DateTime> DayChangeTime;
        [ProtoMember(31)]
        public EnvelopedObject<byte> MissionReplaceCount;
        [ProtoMember(32)]
        public EnvelopedObject<byte> FestivalVisitProgress;
        [ProtoMember(33)]
        public EnvelopedObject<byte> FestivalCustomVisitProgress;
        [ProtoMember(34)]
        public EnvelopedObject<byte> FestivalNewUserSupportProgress;
        [ProtoMember(35)]
        public EnvelopedObject<byte> FestivalReturnUserSupportProgress;
        [ProtoMember(36)]
        public EnvelopedObject<short> GrowPackageRewardProgress;
        [ProtoMember(37)]
        public EnvelopedObject<int> HordeMaxStage;
        [ProtoMember(38)]
        public EnvelopedObject<int> EndlessLastLeagueId;
        [ProtoMember(39)]
        public EnvelopedObject<DateTime> EndlessLastPlayTime;
        [ProtoMember(40)]
        public EnvelopedObject<int> EndlessMaxDistance;
        [ProtoMember(41)]
        public EnvelopedObject<int> EndlessMaxDistanceRewardIndex;
        /// <summary>
        /// Tutorial, UserFlag and UserConfigFlag wrap project types directly, so those types must
        /// themselves be serializable by protobuf-net for this message to be written.
        /// </summary>
        [ProtoMember(42)]
        public EnvelopedObject<UserTutorial> Tutorial;
        [ProtoMember(43)]
        public EnvelopedObject<UserFlag> UserFlag;
        [ProtoMember(44)]
        public EnvelopedObject<UserConfigFlag> UserConfigFlag;
        /// <summary>
        /// Uses the fully qualified Core.Utility.LocaleCode type; the cast in the outbound switch
        /// names the same type.
        /// </summary>
        [ProtoMember(45)]
        public EnvelopedObject<Core.Utility.LocaleCode> Locale;
        [ProtoMember(46)]
        public EnvelopedObject<int> InvitedFriendCount;
        [ProtoMember(47)]
        public EnvelopedObject<int> RemainingQuickPlayCount;
        [ProtoMember(48)]
        public EnvelopedObject<short> SpecialFriendRewardSendCount;
        [ProtoMember(49)]
        public EnvelopedObject<int> DesiredFriendRewardSetting;
        [ProtoMember(50)]
        public EnvelopedObject<string> Comment;
        [ProtoMember(51)]
        public EnvelopedObject<DateTime> CommentModifyTime;
        [ProtoMember(52)]
        public EnvelopedObject<short> InventoryExtraSize;
        [ProtoMember(53)]
        public EnvelopedObject<byte> GroupExtraSize;
        [ProtoMember(54)]
        public EnvelopedObject<byte> GroupPostBoxExtraSize;
        [ProtoMember(55)]
        public EnvelopedObject<byte> GroupPostBoxExtraTime;
        /// <summary>
        /// GuildId and GuildLevel are separate slots with different widths (int and short); either
        /// can be present without the other.
        /// </summary>
        [ProtoMember(56)]
        public EnvelopedObject<int> GuildId;
        [ProtoMember(57)]
        public EnvelopedObject<short> GuildLevel;
        [ProtoMember(58)]
        public EnvelopedObject<byte> FacebookFriendCountRewardIndex;
        [ProtoMember(59)]
        public EnvelopedObject<byte> FirstSignInBonusReceived;
        [ProtoMember(60)]
        public EnvelopedObject<string> RegisterCountry;
        [ProtoMember(61)]
        public EnvelopedObject<string> EncFacebookId;
        [ProtoMember(62)]
        public EnvelopedObject<byte> AccountType;
        /// <summary>
        /// Tag 63, the highest in use. A new IUserData property needs the next unused tag, a switch
        /// case in the outbound operator and an if-line in the inbound operator.
        /// </summary>
        [ProtoMember(63)]
        public EnvelopedObject<string> PlatformCode;
        #region Conversion

        /// <summary>
        /// Builds a surrogate from a live tracker. Each ChangeMap entry whose property name has a
        /// case sets exactly one field to an envelope around that entry's NewValue, and OldValue is
        /// discarded. For example, with Gold changed from 100 to 250 and Level from 3 to 4, the
        /// result has Gold.Value = 250 and Level.Value = 4, and the other 61 fields stay null.
        /// Being implicit, the operator runs wherever a tracker is assigned to a surrogate-typed
        /// variable.
        /// </summary>
        public static implicit operator TrackableUserDataTrackerSurrogate(TrackablePocoTracker<IUserData> tracker)
        {
            // A null tracker converts to a null surrogate rather than an empty one, so null stays
            // distinguishable from "tracker with no changes".
            if (tracker == null) return null;
            // Every field of the new surrogate starts null. Only properties present in ChangeMap
            // get filled, so an empty ChangeMap yields a surrogate with all 63 fields null.
            TrackableUserDataTrackerSurrogate surrogate = new TrackableUserDataTrackerSurrogate();
            // store the things that matter
            foreach (KeyValuePair<PropertyInfo, TrackablePocoTracker<IUserData>.Change> entry in tracker.ChangeMap)
            {
                // Matching uses the PropertyInfo's Name string and is case-sensitive, so each
                // label must equal the C# property name exactly. A changed property with no
                // matching label falls through the switch and is left out of the surrogate.
                switch (entry.Key.Name)
                {
                	// Each case wraps the value in a fresh envelope. If ChangeMap held the same
                	// name twice, the later entry would overwrite the earlier one.
                	case "Name":
                		// For reference types such as string, a null NewValue casts to null
                		// without error and is stored as a present envelope with a null Value.
                		surrogate.Name = new EnvelopedObject<string>{ Value = (string)entry.Value.NewValue };
                		break;
                	case "EncPhotoUrl":
                		surrogate.EncPhotoUrl = new EnvelopedObject<string>{ Value = (string)entry.Value.NewValue };
                		break;
                	case "Permission":
                		// The cast unboxes NewValue to UserPermission; a value of another type
                		// throws InvalidCastException and aborts the whole conversion.
                		surrogate.Permission = new EnvelopedObject<UserPermission>{ Value = (UserPermission)entry.Value.NewValue };
                		break;
                	case "LastItemId":
                		surrogate.LastItemId = new EnvelopedObject<int>{ Value = (int)entry.Value.NewValue };
                		break;
                	case "LastPostId":
                		surrogate.LastPostId = new EnvelopedObject<int>{ Value = (int)entry.Value.NewValue };
                		break;
                	case "Stamina":
                		// Unboxing requires the boxed type to be exactly short. A null NewValue
                		// would throw here, because a null object cannot be unboxed to a value
                		// type.
                		surrogate.Stamina = new EnvelopedObject<short>{ Value = (short)entry.Value.NewValue };
                		break;
                	case "StaminaRefillTime":
                		// DateTime is a value type, so a null NewValue throws here just as it does
                		// for the numeric cases.
                		surrogate.StaminaRefillTime = new EnvelopedObject<DateTime>{ Value = (DateTime)entry.Value.NewValue };
                		break;
                	case "RaidStamina":
                		surrogate.RaidStamina = new EnvelopedObject<short>{ Value = (short)entry.Value.NewValue };
                		break;
                	case "RaidStaminaRefillTime":
                		surrogate.RaidStaminaRefillTime = new EnvelopedObject<DateTime>{ Value = (DateTime)entry.Value.NewValue };
                		break;
                	case "Gold":
                		// Gold changed from 100 to 250 arrives with NewValue as a boxed 250 and
                		// leaves as Gold.Value = 250; the 100 is not kept.
                		surrogate.Gold = new EnvelopedObject<int>{ Value = (int)entry.Value.NewValue };
                		break;
                	case "RubyCash":
                		surrogate.RubyCash = new EnvelopedObject<int>{ Value = (int)entry.Value.NewValue };
                		break;
                	case "RubyEvent":
                		surrogate.RubyEvent = new EnvelopedObject<int>{ Value = (int)entry.Value.NewValue };
                		break;
                	case "Fame":
                		surrogate.Fame = new EnvelopedObject<int>{ Value = (int)entry.Value.NewValue };
                		break;
                	case "Medal":
                		surrogate.Medal = new EnvelopedObject<int>{ Value = (int)entry.Value.NewValue };
                		break;
                	case "JackpotKey":
                		surrogate.JackpotKey = new EnvelopedObject<int>{ Value = (int)entry.Value.NewValue };
                		break;
                	case "Rank":
                		surrogate.Rank = new EnvelopedObject<short>{ Value = (short)entry.Value.NewValue };
                		break;
                	case "Level":
                		surrogate.Level = new EnvelopedObject<int>{ Value = (int)entry.Value.NewValue };
                		break;
                	case "Exp":
                		surrogate.Exp = new EnvelopedObject<int>{ Value = (int)entry.Value.NewValue };
                		break;
                	case "VipLevel":
                		// VipLevel is a short while VipPoint, next, is an int; the cast must
                		// follow each property's own width.
                		surrogate.VipLevel = new EnvelopedObject<short>{ Value = (short)entry.Value.NewValue };
                		break;
                	case "VipPoint":
                		surrogate.VipPoint = new EnvelopedObject<int>{ Value = (int)entry.Value.NewValue };
                		break;
                	case "TotalMoneySpent":
                		surrogate.TotalMoneySpent = new EnvelopedObject<int>{ Value = (int)entry.Value.NewValue };
                		break;
                	case "MaxStage":
                		surrogate.MaxStage = new EnvelopedObject<int>{ Value = (int)entry.Value.NewValue };
                		break;
                	case "SuperiorMaxStage":
                		surrogate.SuperiorMaxStage = new EnvelopedObject<int>{ Value = (int)entry.Value.NewValue };
                		break;
                	case "MainStage":
                		surrogate.MainStage = new EnvelopedObject<int>{ Value = (int)entry.Value.NewValue };
                		break;
                	case "MainTeamId":
                		// MainTeamId unboxes as byte. Storing a boxed int in the tracker for this
                		// property would throw InvalidCastException even if the number fits in a
                		// byte.
                		surrogate.MainTeamId = new EnvelopedObject<byte>{ Value = (byte)entry.Value.NewValue };
                		break;
                	case "MainItemId":
                		surrogate.MainItemId = new EnvelopedObject<int>{ Value = (int)entry.Value.NewValue };
                		break;
                	case "SecondaryItemId":
                		surrogate.SecondaryItemId = new EnvelopedObject<int>{ Value = (int)entry.Value.NewValue };
                		break;
                	case "MainTankId":
                		surrogate.MainTankId = new EnvelopedObject<int>{ Value = (int)entry.Value.NewValue };
                		break;
                	case "LastRubyMadeTime":
                		surrogate.LastRubyMadeTime = new EnvelopedObject<DateTime>{ Value = (DateTime)entry.Value.NewValue };
                		break;
                	case "DayChangeTime":
                		surrogate.DayChangeTime = new EnvelopedObject<DateTime>{ Value = (DateTime)entry.Value.NewValue };
                		break;
                	case "MissionReplaceCount":
                		surrogate.MissionReplaceCount = new EnvelopedObject<byte>{ Value = (byte)entry.Value.NewValue };
                		break;
                	case "FestivalVisitProgress":
                		surrogate.FestivalVisitProgress = new EnvelopedObject<byte>{ Value = (byte)entry.Value.NewValue };
                		break;
                	case "FestivalCustomVisitProgress":
                		surrogate.FestivalCustomVisitProgress = new EnvelopedObject<byte>{ Value = (byte)entry.Value.NewValue };
                		break;
                	case "FestivalNewUserSupportProgress":
                		surrogate.FestivalNewUserSupportProgress = new EnvelopedObject<byte>{ Value = (byte)entry.Value.NewValue };
                		break;
                	case "FestivalReturnUserSupportProgress":
                		surrogate.FestivalReturnUserSupportProgress = new EnvelopedObject<byte>{ Value = (byte)entry.Value.NewValue };
                		break;
                	case "GrowPackageRewardProgress":
                		surrogate.GrowPackageRewardProgress = new EnvelopedObject<short>{ Value = (short)entry.Value.NewValue };
                		break;
                	case "HordeMaxStage":
                		surrogate.HordeMaxStage = new EnvelopedObject<int>{ Value = (int)entry.Value.NewValue };
                		break;
                	case "EndlessLastLeagueId":
                		surrogate.EndlessLastLeagueId = new EnvelopedObject<int>{ Value = (int)entry.Value.NewValue };
                		break;
                	case "EndlessLastPlayTime":
                		surrogate.EndlessLastPlayTime = new EnvelopedObject<DateTime>{ Value = (DateTime)entry.Value.NewValue };
                		break;
                	case "EndlessMaxDistance":
                		surrogate.EndlessMaxDistance = new EnvelopedObject<int>{ Value = (int)entry.Value.NewValue };
                		break;
                	case "EndlessMaxDistanceRewardIndex":
                		surrogate.EndlessMaxDistanceRewardIndex = new EnvelopedObject<int>{ Value = (int)entry.Value.NewValue };
                		break;
                	case "Tutorial":
                		// Tutorial, UserFlag and UserConfigFlag are cast to their own project
                		// types; the cast succeeds only if NewValue holds that type, or, for a
                		// reference type, is null.
                		surrogate.Tutorial = new EnvelopedObject<UserTutorial>{ Value = (UserTutorial)entry.Value.NewValue };
                		break;
                	case "UserFlag":
                		surrogate.UserFlag = new EnvelopedObject<UserFlag>{ Value = (UserFlag)entry.Value.NewValue };
                		break;
                	case "UserConfigFlag":
                		surrogate.UserConfigFlag = new EnvelopedObject<UserConfigFlag>{ Value = (UserConfigFlag)entry.Value.NewValue };
                		break;
                	case "Locale":
                		// The Locale cast repeats the fully qualified type used in the field
                		// declaration.
                		surrogate.Locale = new EnvelopedObject<Core.Utility.LocaleCode>{ Value = (Core.Utility.LocaleCode)entry.Value.NewValue };
                		break;
                	case "InvitedFriendCount":
                		surrogate.InvitedFriendCount = new EnvelopedObject<int>{ Value = (int)entry.Value.NewValue };
                		break;
                	case "RemainingQuickPlayCount":
                		surrogate.RemainingQuickPlayCount = new EnvelopedObject<int>{ Value = (int)entry.Value.NewValue };
                		break;
                	case "SpecialFriendRewardSendCount":
                		surrogate.SpecialFriendRewardSendCount = new EnvelopedObject<short>{ Value = (short)entry.Value.NewValue };
                		break;
                	case "DesiredFriendRewardSetting":
                		surrogate.DesiredFriendRewardSetting = new EnvelopedObject<int>{ Value = (int)entry.Value.NewValue };
                		break;
                	case "Comment":
                		// Comment is a string, so clearing it (NewValue null) still produces a
                		// present envelope and survives as "changed to null".
                		surrogate.Comment = new EnvelopedObject<string>{ Value = (string)entry.Value.NewValue };
                		break;
                	case "CommentModifyTime":
                		surrogate.CommentModifyTime = new EnvelopedObject<DateTime>{ Value = (DateTime)entry.Value.NewValue };
                		break;
                	case "InventoryExtraSize":
                		surrogate.InventoryExtraSize = new EnvelopedObject<short>{ Value = (short)entry.Value.NewValue };
                		break;
                	case "GroupExtraSize":
                		surrogate.GroupExtraSize = new EnvelopedObject<byte>{ Value = (byte)entry.Value.NewValue };
                		break;
                	case "GroupPostBoxExtraSize":
                		surrogate.GroupPostBoxExtraSize = new EnvelopedObject<byte>{ Value = (byte)entry.Value.NewValue };
                		break;
                	case "GroupPostBoxExtraTime":
                		surrogate.GroupPostBoxExtraTime = new EnvelopedObject<byte>{ Value = (byte)entry.Value.NewValue };
                		break;
                	case "GuildId":
                		surrogate.GuildId = new EnvelopedObject<int>{ Value = (int)entry.Value.NewValue };
                		break;
                	case "GuildLevel":
                		surrogate.GuildLevel = new EnvelopedObject<short>{ Value = (short)entry.Value.NewValue };
                		break;
                	case "FacebookFriendCountRewardIndex":
                		surrogate.FacebookFriendCountRewardIndex = new EnvelopedObject<byte>{ Value = (byte)entry.Value.NewValue };
                		break;
                	case "FirstSignInBonusReceived":
                		surrogate.FirstSignInBonusReceived = new EnvelopedObject<byte>{ Value = (byte)entry.Value.NewValue };
                		break;
                	case "RegisterCountry":
                		surrogate.RegisterCountry = new EnvelopedObject<string>{ Value = (string)entry.Value.NewValue };
                		break;
                	case "EncFacebookId":
                		surrogate.EncFacebookId = new EnvelopedObject<string>{ Value = (string)entry.Value.NewValue };
                		break;
                	case "AccountType":
                		surrogate.AccountType = new EnvelopedObject<byte>{ Value = (byte)entry.Value.NewValue };
                		break;
                	case "PlatformCode":
                		// The last case. Its label, field and restore line share the name
                		// PlatformCode and must be renamed together.
                		surrogate.PlatformCode = new EnvelopedObject<string>{ Value = (string)entry.Value.NewValue };
                		break;
                }
            }
            // The returned surrogate holds only the properties with a case, at most one envelope
            // per field, with the original old values gone.
            return surrogate;
        }

        /// <summary>
        /// Rebuilds a tracker from a received surrogate. Each non-null field adds one ChangeMap
        /// entry whose key is the PropertyInfo from TrackableUserData.PropertyTable and whose
        /// Change has only NewValue set; OldValue keeps its default. Tracing the example above,
        /// Gold.Value = 250 becomes ChangeMap[Gold] with NewValue 250 and no trace of 100. Fields
        /// are checked in declaration order, so entries are added in tag order, not in the order
        /// the changes were made.
        /// </summary>
        public static implicit operator TrackablePocoTracker<IUserData>(TrackableUserDataTrackerSurrogate surrogate)
        {
            // A null surrogate maps back to a null tracker, mirroring the outbound guard.
            if (surrogate == null) return null;
            // A freshly constructed tracker, so each property key below is added at most once.
            TrackablePocoTracker<IUserData> tracker = new TrackablePocoTracker<IUserData>();
            // restore enough state to be functional, but don't worry about faithfully reproducing old and new values, which you can't do exactly anyway
            // (because the updates are diffs, and we can't know the original values)
        	if (surrogate.Name != null) tracker.ChangeMap.Add(TrackableUserData.PropertyTable.Name, new TrackablePocoTracker<IUserData>.Change{ NewValue = surrogate.Name.Value });
        	if (surrogate.EncPhotoUrl != null) tracker.ChangeMap.Add(TrackableUserData.PropertyTable.EncPhotoUrl, new TrackablePocoTracker<IUserData>.Change{ NewValue = surrogate.EncPhotoUrl.Value });
        	if (surrogate.Permission != null) tracker.ChangeMap.Add(TrackableUserData.PropertyTable.Permission, new TrackablePocoTracker<IUserData>.Change{ NewValue = surrogate.Permission.Value });
        	if (surrogate.LastItemId != null) tracker.ChangeMap.Add(TrackableUserData.PropertyTable.LastItemId, new TrackablePocoTracker<IUserData>.Change{ NewValue = surrogate.LastItemId.Value });
        	if (surrogate.LastPostId != null) tracker.ChangeMap.Add(TrackableUserData.PropertyTable.LastPostId, new TrackablePocoTracker<IUserData>.Change{ NewValue = surrogate.LastPostId.Value });
        	// NewValue is typed object, so the short from the envelope is boxed as a short here,
        	// which is the exact type the outbound cast later expects.
        	if (surrogate.Stamina != null) tracker.ChangeMap.Add(TrackableUserData.PropertyTable.Stamina, new TrackablePocoTracker<IUserData>.Change{ NewValue = surrogate.Stamina.Value });
        	if (surrogate.StaminaRefillTime != null) tracker.ChangeMap.Add(TrackableUserData.PropertyTable.StaminaRefillTime, new TrackablePocoTracker<IUserData>.Change{ NewValue = surrogate.StaminaRefillTime.Value });
        	if (surrogate.RaidStamina != null) tracker.ChangeMap.Add(TrackableUserData.PropertyTable.RaidStamina, new TrackablePocoTracker<IUserData>.Change{ NewValue = surrogate.RaidStamina.Value });
        	if (surrogate.RaidStaminaRefillTime != null) tracker.ChangeMap.Add(TrackableUserData.PropertyTable.RaidStaminaRefillTime, new TrackablePocoTracker<IUserData>.Change{ NewValue = surrogate.RaidStaminaRefillTime.Value });
        	// A Gold envelope holding 0 still creates an entry, because presence of the envelope,
        	// not a non-zero value, marks the change.
        	if (surrogate.Gold != null) tracker.ChangeMap.Add(TrackableUserData.PropertyTable.Gold, new TrackablePocoTracker<IUserData>.Change{ NewValue = surrogate.Gold.Value });
        	if (surrogate.RubyCash != null) tracker.ChangeMap.Add(TrackableUserData.PropertyTable.RubyCash, new TrackablePocoTracker<IUserData>.Change{ NewValue = surrogate.RubyCash.Value });
        	if (surrogate.RubyEvent != null) tracker.ChangeMap.Add(TrackableUserData.PropertyTable.RubyEvent, new TrackablePocoTracker<IUserData>.Change{ NewValue = surrogate.RubyEvent.Value });
        	if (surrogate.Fame != null) tracker.ChangeMap.Add(TrackableUserData.PropertyTable.Fame, new TrackablePocoTracker<IUserData>.Change{ NewValue = surrogate.Fame.Value });
        	if (surrogate.Medal != null) tracker.ChangeMap.Add(TrackableUserData.PropertyTable.Medal, new TrackablePocoTracker<IUserData>.Change{ NewValue = surrogate.Medal.Value });
        	if (surrogate.JackpotKey != null) tracker.ChangeMap.Add(TrackableUserData.PropertyTable.JackpotKey, new TrackablePocoTracker<IUserData>.Change{ NewValue = surrogate.JackpotKey.Value });
        	if (surrogate.Rank != null) tracker.ChangeMap.Add(TrackableUserData.PropertyTable.Rank, new TrackablePocoTracker<IUserData>.Change{ NewValue = surrogate.Rank.Value });
        	// Level's key is PropertyTable.Level; if that table entry pointed at a property with a
        	// different name, this change would not match the "Level" case when converted outbound
        	// again.
        	if (surrogate.Level != null) tracker.ChangeMap.Add(TrackableUserData.PropertyTable.Level, new TrackablePocoTracker<IUserData>.Change{ NewValue = surrogate.Level.Value });
        	if (surrogate.Exp != null) tracker.ChangeMap.Add(TrackableUserData.PropertyTable.Exp, new TrackablePocoTracker<IUserData>.Change{ NewValue = surrogate.Exp.Value });
        	if (surrogate.VipLevel != null) tracker.ChangeMap.Add(TrackableUserData.PropertyTable.VipLevel, new TrackablePocoTracker<IUserData>.Change{ NewValue = surrogate.VipLevel.Value });
        	if (surrogate.VipPoint != null) tracker.ChangeMap.Add(TrackableUserData.PropertyTable.VipPoint, new TrackablePocoTracker<IUserData>.Change{ NewValue = surrogate.VipPoint.Value });
        	if (surrogate.TotalMoneySpent != null) tracker.ChangeMap.Add(TrackableUserData.PropertyTable.TotalMoneySpent, new TrackablePocoTracker<IUserData>.Change{ NewValue = surrogate.TotalMoneySpent.Value });
        	if (surrogate.MaxStage != null) tracker.ChangeMap.Add(TrackableUserData.PropertyTable.MaxStage, new TrackablePocoTracker<IUserData>.Change{ NewValue = surrogate.MaxStage.Value });
        	if (surrogate.SuperiorMaxStage != null) tracker.ChangeMap.Add(TrackableUserData.PropertyTable.SuperiorMaxStage, new TrackablePocoTracker<IUserData>.Change{ NewValue = surrogate.SuperiorMaxStage.Value });
        	if (surrogate.MainStage != null) tracker.ChangeMap.Add(TrackableUserData.PropertyTable.MainStage, new TrackablePocoTracker<IUserData>.Change{ NewValue = surrogate.MainStage.Value });
        	// MainTeamId comes back boxed as a byte, keeping the round trip through the outbound
        	// byte cast consistent.
        	if (surrogate.MainTeamId != null) tracker.ChangeMap.Add(TrackableUserData.PropertyTable.MainTeamId, new TrackablePocoTracker<IUserData>.Change{ NewValue = surrogate.MainTeamId.Value });
        	if (surrogate.MainItemId != null) tracker.ChangeMap.Add(TrackableUserData.PropertyTable.MainItemId, new TrackablePocoTracker<IUserData>.Change{ NewValue = surrogate.MainItemId.Value });
        	if (surrogate.SecondaryItemId != null) tracker.ChangeMap.Add(TrackableUserData.PropertyTable.SecondaryItemId, new TrackablePocoTracker<IUserData>.Change{ NewValue = surrogate.SecondaryItemId.Value });
        	if (surrogate.MainTankId != null) tracker.ChangeMap.Add(TrackableUserData.PropertyTable.MainTankId, new TrackablePocoTracker<IUserData>.Change{ NewValue = surrogate.MainTankId.Value });
        	if (surrogate.LastRubyMadeTime != null) tracker.ChangeMap.Add(TrackableUserData.PropertyTable.LastRubyMadeTime, new TrackablePocoTracker<IUserData>.Change{ NewValue = surrogate.LastRubyMadeTime.Value });
        	if (surrogate.DayChangeTime != null) tracker.ChangeMap.Add(TrackableUserData.PropertyTable.DayChangeTime, new TrackablePocoTracker<IUserData>.Change{ NewValue = surrogate.DayChangeTime.Value });
        	if (surrogate.MissionReplaceCount != null) tracker.ChangeMap.Add(TrackableUserData.PropertyTable.MissionReplaceCount, new TrackablePocoTracker<IUserData>.Change{ NewValue = surrogate.MissionReplaceCount.Value });
        	if (surrogate.FestivalVisitProgress != null) tracker.ChangeMap.Add(TrackableUserData.PropertyTable.FestivalVisitProgress, new TrackablePocoTracker<IUserData>.Change{ NewValue = surrogate.FestivalVisitProgress.Value });
        	if (surrogate.FestivalCustomVisitProgress != null) tracker.ChangeMap.Add(TrackableUserData.PropertyTable.FestivalCustomVisitProgress, new TrackablePocoTracker<IUserData>.Change{ NewValue = surrogate.FestivalCustomVisitProgress.Value });
        	if (surrogate.FestivalNewUserSupportProgress != null) tracker.ChangeMap.Add(TrackableUserData.PropertyTable.FestivalNewUserSupportProgress, new TrackablePocoTracker<IUserData>.Change{ NewValue = surrogate.FestivalNewUserSupportProgress.Value });
        	if (surrogate.FestivalReturnUserSupportProgress != null) tracker.ChangeMap.Add(TrackableUserData.PropertyTable.FestivalReturnUserSupportProgress, new TrackablePocoTracker<IUserData>.Change{ NewValue = surrogate.FestivalReturnUserSupportProgress.Value });
        	if (surrogate.GrowPackageRewardProgress != null) tracker.ChangeMap.Add(TrackableUserData.PropertyTable.GrowPackageRewardProgress, new TrackablePocoTracker<IUserData>.Change{ NewValue = surrogate.GrowPackageRewardProgress.Value });
        	if (surrogate.HordeMaxStage != null) tracker.ChangeMap.Add(TrackableUserData.PropertyTable.HordeMaxStage, new TrackablePocoTracker<IUserData>.Change{ NewValue = surrogate.HordeMaxStage.Value });
        	if (surrogate.EndlessLastLeagueId != null) tracker.ChangeMap.Add(TrackableUserData.PropertyTable.EndlessLastLeagueId, new TrackablePocoTracker<IUserData>.Change{ NewValue = surrogate.EndlessLastLeagueId.Value });
        	if (surrogate.EndlessLastPlayTime != null) tracker.ChangeMap.Add(TrackableUserData.PropertyTable.EndlessLastPlayTime, new TrackablePocoTracker<IUserData>.Change{ NewValue = surrogate.EndlessLastPlayTime.Value });
        	if (surrogate.EndlessMaxDistance != null) tracker.ChangeMap.Add(TrackableUserData.PropertyTable.EndlessMaxDistance, new TrackablePocoTracker<IUserData>.Change{ NewValue = surrogate.EndlessMaxDistance.Value });
        	if (surrogate.EndlessMaxDistanceRewardIndex != null) tracker.ChangeMap.Add(TrackableUserData.PropertyTable.EndlessMaxDistanceRewardIndex, new TrackablePocoTracker<IUserData>.Change{ NewValue = surrogate.EndlessMaxDistanceRewardIndex.Value });
        	// Tutorial, UserFlag and UserConfigFlag are restored as the same objects or values the
        	// surrogate holds, wrapped only by the Change.
        	if (surrogate.Tutorial != null) tracker.ChangeMap.Add(TrackableUserData.PropertyTable.Tutorial, new TrackablePocoTracker<IUserData>.Change{ NewValue = surrogate.Tutorial.Value });
        	if (surrogate.UserFlag != null) tracker.ChangeMap.Add(TrackableUserData.PropertyTable.UserFlag, new TrackablePocoTracker<IUserData>.Change{ NewValue = surrogate.UserFlag.Value });
        	if (surrogate.UserConfigFlag != null) tracker.ChangeMap.Add(TrackableUserData.PropertyTable.UserConfigFlag, new TrackablePocoTracker<IUserData>.Change{ NewValue = surrogate.UserConfigFlag.Value });
        	if (surrogate.Locale != null) tracker.ChangeMap.Add(TrackableUserData.PropertyTable.Locale, new TrackablePocoTracker<IUserData>.Change{ NewValue = surrogate.Locale.Value });
        	if (surrogate.InvitedFriendCount != null) tracker.ChangeMap.Add(TrackableUserData.PropertyTable.InvitedFriendCount, new TrackablePocoTracker<IUserData>.Change{ NewValue = surrogate.InvitedFriendCount.Value });
        	if (surrogate.RemainingQuickPlayCount != null) tracker.ChangeMap.Add(TrackableUserData.PropertyTable.RemainingQuickPlayCount, new TrackablePocoTracker<IUserData>.Change{ NewValue = surrogate.RemainingQuickPlayCount.Value });
        	if (surrogate.SpecialFriendRewardSendCount != null) tracker.ChangeMap.Add(TrackableUserData.PropertyTable.SpecialFriendRewardSendCount, new TrackablePocoTracker<IUserData>.Change{ NewValue = surrogate.SpecialFriendRewardSendCount.Value });
        	if (surrogate.DesiredFriendRewardSetting != null) tracker.ChangeMap.Add(TrackableUserData.PropertyTable.DesiredFriendRewardSetting, new TrackablePocoTracker<IUserData>.Change{ NewValue = surrogate.DesiredFriendRewardSetting.Value });
        	// Comment set to null on the sender side comes back as an entry with a null NewValue
        	// rather than as a missing entry.
        	if (surrogate.Comment != null) tracker.ChangeMap.Add(TrackableUserData.PropertyTable.Comment, new TrackablePocoTracker<IUserData>.Change{ NewValue = surrogate.Comment.Value });
        	if (surrogate.CommentModifyTime != null) tracker.ChangeMap.Add(TrackableUserData.PropertyTable.CommentModifyTime, new TrackablePocoTracker<IUserData>.Change{ NewValue = surrogate.CommentModifyTime.Value });
        	if (surrogate.InventoryExtraSize != null) tracker.ChangeMap.Add(TrackableUserData.PropertyTable.InventoryExtraSize, new TrackablePocoTracker<IUserData>.Change{ NewValue = surrogate.InventoryExtraSize.Value });
        	if (surrogate.GroupExtraSize != null) tracker.ChangeMap.Add(TrackableUserData.PropertyTable.GroupExtraSize, new TrackablePocoTracker<IUserData>.Change{ NewValue = surrogate.GroupExtraSize.Value });
        	if (surrogate.GroupPostBoxExtraSize != null) tracker.ChangeMap.Add(TrackableUserData.PropertyTable.GroupPostBoxExtraSize, new TrackablePocoTracker<IUserData>.Change{ NewValue = surrogate.GroupPostBoxExtraSize.Value });
        	if (surrogate.GroupPostBoxExtraTime != null) tracker.ChangeMap.Add(TrackableUserData.PropertyTable.GroupPostBoxExtraTime, new TrackablePocoTracker<IUserData>.Change{ NewValue = surrogate.GroupPostBoxExtraTime.Value });
        	// GuildId and GuildLevel are restored independently; a surrogate may carry either one
        	// alone.
        	if (surrogate.GuildId != null) tracker.ChangeMap.Add(TrackableUserData.PropertyTable.GuildId, new TrackablePocoTracker<IUserData>.Change{ NewValue = surrogate.GuildId.Value });
        	if (surrogate.GuildLevel != null) tracker.ChangeMap.Add(TrackableUserData.PropertyTable.GuildLevel, new TrackablePocoTracker<IUserData>.Change{ NewValue = surrogate.GuildLevel.Value });
        	if (surrogate.FacebookFriendCountRewardIndex != null) tracker.ChangeMap.Add(TrackableUserData.PropertyTable.FacebookFriendCountRewardIndex, new TrackablePocoTracker<IUserData>.Change{ NewValue = surrogate.FacebookFriendCountRewardIndex.Value });
        	if (surrogate.FirstSignInBonusReceived != null) tracker.ChangeMap.Add(TrackableUserData.PropertyTable.FirstSignInBonusReceived, new TrackablePocoTracker<IUserData>.Change{ NewValue = surrogate.FirstSignInBonusReceived.Value });
        	if (surrogate.RegisterCountry != null) tracker.ChangeMap.Add(TrackableUserData.PropertyTable.RegisterCountry, new TrackablePocoTracker<IUserData>.Change{ NewValue = surrogate.RegisterCountry.Value });
        	if (surrogate.EncFacebookId != null) tracker.ChangeMap.Add(TrackableUserData.PropertyTable.EncFacebookId, new TrackablePocoTracker<IUserData>.Change{ NewValue = surrogate.EncFacebookId.Value });
        	if (surrogate.AccountType != null) tracker.ChangeMap.Add(TrackableUserData.PropertyTable.AccountType, new TrackablePocoTracker<IUserData>.Change{ NewValue = surrogate.AccountType.Value });
        	// The final property; any property added later needs its own line here, or it will be
        	// serialized but never restored.
        	if (surrogate.PlatformCode != null) tracker.ChangeMap.Add(TrackableUserData.PropertyTable.PlatformCode, new TrackablePocoTracker<IUserData>.Change{ NewValue = surrogate.PlatformCode.Value });
            // The result lists only properties that arrived in the surrogate; an all-null
            // surrogate yields a tracker with an empty ChangeMap.
            return tracker;
        }

        #endregion
    }
}
