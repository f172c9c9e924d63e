namespace Core.Message
{
    // Base of every message exchanged with the game server (Pq* requests, Pr* replies, Pc* pushes)
    // and of the data types they carry; the serializer works on the derived types' own members.
    public abstract class MessageBase
    {
    }
}
