using GameCommon.Data;
using ProtoBuf;
using System;
using TrackableData;
using TrackableData.Protobuf;

namespace GameCommon.Model
{
    public enum ChatChannelType : byte
    {
        None = 0,
        /// <summary>
        /// 전체 채팅
        /// </summary>
        Normal,
        /// <summary>
        /// 개인 채팅
        /// </summary>
        Private,
        /// <summary>
        /// 길드 채팅
        /// </summary>
        Guild,
        ChatSystem = 0,
        ChatGuild = 1,
        ChatHall = 2,
        ChatRoom = 3,
        System = 0,
        Lobby = 1,
        Game = 2,
        Whisper = 3,
    }

    public enum ChatMessageType : byte
    {
        None = 0,
        /// <summary>
        /// 공지
        /// </summary>
        Notice,
        /// <summary>
        /// 관리자
        /// </summary>
        Admin,
        /// <summary>
        /// 사용자
        /// </summary>
        User,
        /// <summary>
        /// 관제 메시지
        /// </summary>
        Tip,
        System = Notice,
        Announce = Admin,
        UserChat = User,
    }

    // 친구 관계
    public enum FriendRequestSubtype
    {
        // 이걸 그룹 당사자들끼리 전달해서 설정함
        Request = 0,        // 내가 상대방에게 친구를 요청함
        Requested = 1,      // 상대방이 나에게 친구를 요청함
        Accepted = 2,       // 친구 요청이 성사됨
        Denied = 3,         // 친구 요청이 거부됨
    }

    // 친구 관계
    // FriendRequestType (enum)
    public enum FriendRequestType
    {
        None = 0,

        // Number 를 정의하기 귀찮아서 예전 것들 삭제한 것 뿐임
        // Non formal 또는 일시적임
        GroupRequest = 20,          // 내가 친구를 요청함
        GroupRequested = 21,        // 상대방이 친구를 요청함
        GroupRequestAccepted = 22,  // 친구 요청 수락
        GroupRequestDenied = 23,    // 친구 요청 거부

        DeleteGroup = 52,   // 친구 요청을 취소(/삭제)함
        Default = 0,
        GameRoom = 20,
        Contact = 21,
        Traveler = 22,
        Mitra = 23,
        RoomParty = 52,
        Group = GroupRequest,
        JoinGroup = GroupRequest,
        General = GroupRequest,
        Request = GroupRequested,
        Invite = GroupRequested,
        InviteGroup = GroupRequested,
        GroupMateRequest = GroupRequested,
        BestFriend = GroupRequested,
        BestFriendAccepted = GroupRequestAccepted,
        BestFriendRejected = GroupRequestDenied,
        BestFriendCancel = DeleteGroup,
        RecvGiftPoint = 60,
    }

    [Flags]
    public enum GrowPackageRewardFlag
    {
        Start = 1 << 0,
    }
}
