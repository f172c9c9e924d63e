namespace GameCommon.Message
{
    public enum GameResult
    {
        /// <summary>
        /// 초기화 완료되지 않은 기본값으로 잘못 초기화한 경우
        /// </summary>
        None = 0,
        /// <summary>
        /// 승리함
        /// </summary>
        Victory = 1,
        /// <summary>
        /// 패배함
        /// </summary>
        Defeat = 2,
        /// <summary>
        /// 게임을 종료함
        /// </summary>
        Abort = 3,
        /// <summary>
        /// QuickPlay 하는 도중 완료된 경우
        /// </summary>
        QuickPlay = 4,
        /// <summary>
        /// QuickPlay를 시작하기 전에 접속 종료됨
        /// </summary>
        Disconnected = 5,
        Leave = 3,
        Cheat = 4,
        Disconnect = 5,
        GiveUp = 6,
        Completed = 0,
        Fail = 1,
        AI = 2,
        Cancelled = 3,
        Expired = 4,
        Unknown = 5,
        Player11Point = 0,
        Player21Point = 1,
        Player2Point = 2,
        Player2Normal = 3,
        Player1Point = 4,
        Player1Normal = 5,
        Win = Victory,
        Clear = Victory,
        GameOver = Defeat,
        FirstDefeat = 7,
    }

    public enum KickedReason
    {
        /// <summary>
        /// 이중 로그인되어서 연결이 끊김
        /// </summary>
        DoubleLogin = 1,
        /// <summary>
        /// 서비스가 중지되어서 끊김 (그 외의 사유)
        /// </summary>
        ServiceStop,
        /// <summary>
        /// 서버에서 애러가 발생해서 끊김
        /// </summary>
        ServerException,
        /// <summary>
        /// 전달받은 Message의 Payload Serialize 실패
        /// </summary>
        SerializeException,
        /// <summary>
        /// 관리자가 강제로 연결을 끊음
        /// </summary>
        UserKick,
        /// <summary>
        /// 관리자가 서비스를 이용하지 못하도록 사용자를 영구제명함
        /// </summary>
        UserBan,
        /// <summary>
        /// 서비스가 너무 오랫동안 이용되지 않는 등의 이유로 제거됨
        /// </summary>
        CloseByTimeout,
        Duplicate = 1,
        Expired = 2,
        Maintenance = 3,
        Shutdown = 4,
        Ban = 5,
        Check = 6,
        NotLoginTimeout = 7,
        SessionInvalidated = DoubleLogin,
        UnderInspection = ServiceStop,
        Exception = ServerException,
        PacketInconsistent = SerializeException,
        DisconnectedByAdmin = UserKick,
        GagedByAdmin = UserBan,
    }
}
