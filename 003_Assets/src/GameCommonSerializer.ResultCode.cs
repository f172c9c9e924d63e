/*
 * Writes a GameCommon.Data.ResultCode enum value into a protobuf-net ProtoWriter as field 1 with
 * the varint wire type, as one part of a sealed TypeModel split across partial files. The single
 * static method writes the field header first and then switches on the enum's integer value. Each
 * accepted number is written back unchanged, so the value on the wire equals the enum's numeric
 * value. Any other number is passed to ProtoWriter.ThrowEnumException. The method keeps no state
 * of its own, and everything it produces goes into the writer passed in.
 */
using GameCommon.Data;
using ProtoBuf;

public sealed partial class GameCommonSerializer : ProtoBuf.Meta.TypeModel
{
    /// <summary>
    /// This method both opens and fills field 1, so a caller must not write a header for this field
    /// itself, or the field would carry two tags. It is static and private and reads nothing from
    /// the model instance. For an accepted value it writes one tag byte and one varint: two bytes
    /// in all for 1, and eleven bytes for any negative code.
    /// </summary>
    private static void Write(GameCommon.Data.ResultCode a, ProtoBuf.ProtoWriter b)
    {
        // Field number 1 with WireType.Variant gives the tag (1 << 3) | 0 = 8, written as the
        // single byte 0x08. The header goes out before the switch checks the value, so when the
        // default branch throws, the header is already in the writer with no value after it.
        ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, b);
        // The switch compares the underlying number, cast to int, against int literals. Case order
        // has no effect on matching, so -50003 can sit inside the -10000 group without changing
        // any result. Only the listed numbers pass; 0, 2, or a gap value such as -105 or -20112
        // falls to default.
        switch ((int)a)
        {
            // 1 is the only positive case and the only one with a short encoding: it fits in one
            // varint byte, so the field is written as 08 01.
            case 1:
                ProtoWriter.WriteInt32(1, b);
                break;
            // Negative numbers are written as plain varints, not ZigZag ones, which sign-extends
            // them to 64 bits. -1 becomes nine 0xFF bytes followed by 0x01, ten bytes in all. A
            // reader must decode field 1 as an ordinary int32 varint for -1 to come back as -1.
            case -1:
                ProtoWriter.WriteInt32(-1, b);
                break;
            // Worked example: -100 is 0xFFFFFFFFFFFFFF9C as a 64-bit value. Its low seven bits,
            // 0x1C, become the first byte 0x9C with the continuation bit set. The remaining
            // all-one bits give eight 0xFF bytes, and a final 0x01 ends the varint, so the field
            // is 08 9C FF FF FF FF FF FF FF FF 01.
            case -100:
                ProtoWriter.WriteInt32(-100, b);
                break;
            case -101:
                ProtoWriter.WriteInt32(-101, b);
                break;
            case -102:
                ProtoWriter.WriteInt32(-102, b);
                break;
            case -103:
                ProtoWriter.WriteInt32(-103, b);
                break;
            case -104:
                ProtoWriter.WriteInt32(-104, b);
                break;
            // Every case body writes the same literal it matched. A new ResultCode member
            // therefore needs a case here with the same number; without one, serializing that
            // member reaches the default branch and throws, even though the enum defines it.
            case -10000:
                ProtoWriter.WriteInt32(-10000, b);
                break;
            case -10001:
                ProtoWriter.WriteInt32(-10001, b);
                break;
            case -10002:
                ProtoWriter.WriteInt32(-10002, b);
                break;
            case -10003:
                ProtoWriter.WriteInt32(-10003, b);
                break;
            // -50003 is listed here, while -50001, -50002 and -50004 appear near the end. C# case
            // labels must be unique and their position does not matter, so the value is accepted
            // either way. Adding a second -50003 label elsewhere would not compile.
            case -50003:
                ProtoWriter.WriteInt32(-50003, b);
                break;
            // From here the cases run in order of increasing magnitude through the -20000 group.
            // The number of bytes written does not depend on magnitude, because every negative
            // int32 takes ten varint bytes, so -20000 costs the same as -1.
            case -20000:
                ProtoWriter.WriteInt32(-20000, b);
                break;
            case -20101:
                ProtoWriter.WriteInt32(-20101, b);
                break;
            case -20102:
                ProtoWriter.WriteInt32(-20102, b);
                break;
            case -20103:
                ProtoWriter.WriteInt32(-20103, b);
                break;
            case -20104:
                ProtoWriter.WriteInt32(-20104, b);
                break;
            case -20105:
                ProtoWriter.WriteInt32(-20105, b);
                break;
            case -20106:
                ProtoWriter.WriteInt32(-20106, b);
                break;
            case -20107:
                ProtoWriter.WriteInt32(-20107, b);
                break;
            case -20108:
                ProtoWriter.WriteInt32(-20108, b);
                break;
            case -20109:
                ProtoWriter.WriteInt32(-20109, b);
                break;
            case -20110:
                ProtoWriter.WriteInt32(-20110, b);
                break;
            case -20111:
                ProtoWriter.WriteInt32(-20111, b);
                break;
            case -20113:
                ProtoWriter.WriteInt32(-20113, b);
                break;
            case -20114:
                ProtoWriter.WriteInt32(-20114, b);
                break;
            case -20201:
                ProtoWriter.WriteInt32(-20201, b);
                break;
            case -20202:
                ProtoWriter.WriteInt32(-20202, b);
                break;
            case -20203:
                ProtoWriter.WriteInt32(-20203, b);
                break;
            case -20204:
                ProtoWriter.WriteInt32(-20204, b);
                break;
            case -20205:
                ProtoWriter.WriteInt32(-20205, b);
                break;
            case -20206:
                ProtoWriter.WriteInt32(-20206, b);
                break;
            case -20207:
                ProtoWriter.WriteInt32(-20207, b);
                break;
            case -20208:
                ProtoWriter.WriteInt32(-20208, b);
                break;
            case -20209:
                ProtoWriter.WriteInt32(-20209, b);
                break;
            case -20210:
                ProtoWriter.WriteInt32(-20210, b);
                break;
            // The jump from -20210 to -20222 means -20211 through -20221 are not accepted; such a
            // number, even if cast into ResultCode, ends in the exception.
            case -20222:
                ProtoWriter.WriteInt32(-20222, b);
                break;
            case -20223:
                ProtoWriter.WriteInt32(-20223, b);
                break;
            case -20224:
                ProtoWriter.WriteInt32(-20224, b);
                break;
            case -20301:
                ProtoWriter.WriteInt32(-20301, b);
                break;
            case -20302:
                ProtoWriter.WriteInt32(-20302, b);
                break;
            case -20303:
                ProtoWriter.WriteInt32(-20303, b);
                break;
            case -20304:
                ProtoWriter.WriteInt32(-20304, b);
                break;
            case -20305:
                ProtoWriter.WriteInt32(-20305, b);
                break;
            case -20306:
                ProtoWriter.WriteInt32(-20306, b);
                break;
            case -20311:
                ProtoWriter.WriteInt32(-20311, b);
                break;
            case -20312:
                ProtoWriter.WriteInt32(-20312, b);
                break;
            case -20313:
                ProtoWriter.WriteInt32(-20313, b);
                break;
            case -20321:
                ProtoWriter.WriteInt32(-20321, b);
                break;
            case -20322:
                ProtoWriter.WriteInt32(-20322, b);
                break;
            case -20323:
                ProtoWriter.WriteInt32(-20323, b);
                break;
            case -20324:
                ProtoWriter.WriteInt32(-20324, b);
                break;
            case -20331:
                ProtoWriter.WriteInt32(-20331, b);
                break;
            case -20332:
                ProtoWriter.WriteInt32(-20332, b);
                break;
            case -20333:
                ProtoWriter.WriteInt32(-20333, b);
                break;
            case -20334:
                ProtoWriter.WriteInt32(-20334, b);
                break;
            case -20341:
                ProtoWriter.WriteInt32(-20341, b);
                break;
            case -20342:
                ProtoWriter.WriteInt32(-20342, b);
                break;
            case -20343:
                ProtoWriter.WriteInt32(-20343, b);
                break;
            case -20401:
                ProtoWriter.WriteInt32(-20401, b);
                break;
            case -20402:
                ProtoWriter.WriteInt32(-20402, b);
                break;
            case -20403:
                ProtoWriter.WriteInt32(-20403, b);
                break;
            case -20404:
                ProtoWriter.WriteInt32(-20404, b);
                break;
            case -20405:
                ProtoWriter.WriteInt32(-20405, b);
                break;
            case -20406:
                ProtoWriter.WriteInt32(-20406, b);
                break;
            case -20407:
                ProtoWriter.WriteInt32(-20407, b);
                break;
            case -20408:
                ProtoWriter.WriteInt32(-20408, b);
                break;
            case -20409:
                ProtoWriter.WriteInt32(-20409, b);
                break;
            // Likewise -20410 through -20434 are absent, so the accepted run restarts at -20435
            // and continues without gaps to -20456.
            case -20435:
                ProtoWriter.WriteInt32(-20435, b);
                break;
            case -20436:
                ProtoWriter.WriteInt32(-20436, b);
                break;
            case -20437:
                ProtoWriter.WriteInt32(-20437, b);
                break;
            case -20438:
                ProtoWriter.WriteInt32(-20438, b);
                break;
            case -20439:
                ProtoWriter.WriteInt32(-20439, b);
                break;
            case -20440:
                ProtoWriter.WriteInt32(-20440, b);
                break;
            case -20441:
                ProtoWriter.WriteInt32(-20441, b);
                break;
            case -20442:
                ProtoWriter.WriteInt32(-20442, b);
                break;
            case -20443:
                ProtoWriter.WriteInt32(-20443, b);
                break;
            case -20444:
                ProtoWriter.WriteInt32(-20444, b);
                break;
            case -20445:
                ProtoWriter.WriteInt32(-20445, b);
                break;
            case -20446:
                ProtoWriter.WriteInt32(-20446, b);
                break;
            case -20447:
                ProtoWriter.WriteInt32(-20447, b);
                break;
            case -20448:
                ProtoWriter.WriteInt32(-20448, b);
                break;
            case -20449:
                ProtoWriter.WriteInt32(-20449, b);
                break;
            case -20450:
                ProtoWriter.WriteInt32(-20450, b);
                break;
            case -20451:
                ProtoWriter.WriteInt32(-20451, b);
                break;
            case -20452:
                ProtoWriter.WriteInt32(-20452, b);
                break;
            case -20453:
                ProtoWriter.WriteInt32(-20453, b);
                break;
            case -20454:
                ProtoWriter.WriteInt32(-20454, b);
                break;
            case -20455:
                ProtoWriter.WriteInt32(-20455, b);
                break;
            case -20456:
                ProtoWriter.WriteInt32(-20456, b);
                break;
            case -20501:
                ProtoWriter.WriteInt32(-20501, b);
                break;
            case -20502:
                ProtoWriter.WriteInt32(-20502, b);
                break;
            case -20503:
                ProtoWriter.WriteInt32(-20503, b);
                break;
            case -20504:
                ProtoWriter.WriteInt32(-20504, b);
                break;
            case -20505:
                ProtoWriter.WriteInt32(-20505, b);
                break;
            case -20506:
                ProtoWriter.WriteInt32(-20506, b);
                break;
            case -20507:
                ProtoWriter.WriteInt32(-20507, b);
                break;
            case -20607:
                ProtoWriter.WriteInt32(-20607, b);
                break;
            case -20608:
                ProtoWriter.WriteInt32(-20608, b);
                break;
            case -20609:
                ProtoWriter.WriteInt32(-20609, b);
                break;
            case -20610:
                ProtoWriter.WriteInt32(-20610, b);
                break;
            case -20611:
                ProtoWriter.WriteInt32(-20611, b);
                break;
            case -20612:
                ProtoWriter.WriteInt32(-20612, b);
                break;
            case -20614:
                ProtoWriter.WriteInt32(-20614, b);
                break;
            case -20615:
                ProtoWriter.WriteInt32(-20615, b);
                break;
            case -20616:
                ProtoWriter.WriteInt32(-20616, b);
                break;
            case -20617:
                ProtoWriter.WriteInt32(-20617, b);
                break;
            case -20618:
                ProtoWriter.WriteInt32(-20618, b);
                break;
            case -20619:
                ProtoWriter.WriteInt32(-20619, b);
                break;
            case -20620:
                ProtoWriter.WriteInt32(-20620, b);
                break;
            case -20621:
                ProtoWriter.WriteInt32(-20621, b);
                break;
            case -20701:
                ProtoWriter.WriteInt32(-20701, b);
                break;
            case -20801:
                ProtoWriter.WriteInt32(-20801, b);
                break;
            case -20802:
                ProtoWriter.WriteInt32(-20802, b);
                break;
            case -20811:
                ProtoWriter.WriteInt32(-20811, b);
                break;
            case -20812:
                ProtoWriter.WriteInt32(-20812, b);
                break;
            case -20813:
                ProtoWriter.WriteInt32(-20813, b);
                break;
            case -20901:
                ProtoWriter.WriteInt32(-20901, b);
                break;
            case -20902:
                ProtoWriter.WriteInt32(-20902, b);
                break;
            case -20903:
                ProtoWriter.WriteInt32(-20903, b);
                break;
            case -20904:
                ProtoWriter.WriteInt32(-20904, b);
                break;
            case -20905:
                ProtoWriter.WriteInt32(-20905, b);
                break;
            case -20906:
                ProtoWriter.WriteInt32(-20906, b);
                break;
            case -20907:
                ProtoWriter.WriteInt32(-20907, b);
                break;
            case -20908:
                ProtoWriter.WriteInt32(-20908, b);
                break;
            case -20909:
                ProtoWriter.WriteInt32(-20909, b);
                break;
            case -20910:
                ProtoWriter.WriteInt32(-20910, b);
                break;
            case -20911:
                ProtoWriter.WriteInt32(-20911, b);
                break;
            // The cases from here to the end are not sorted relative to -50003 above. When
            // checking whether a value is accepted, search the whole switch rather than relying on
            // its order.
            case -30000:
                ProtoWriter.WriteInt32(-30000, b);
                break;
            case -30001:
                ProtoWriter.WriteInt32(-30001, b);
                break;
            case -30011:
                ProtoWriter.WriteInt32(-30011, b);
                break;
            case -30101:
                ProtoWriter.WriteInt32(-30101, b);
                break;
            case -30102:
                ProtoWriter.WriteInt32(-30102, b);
                break;
            case -30200:
                ProtoWriter.WriteInt32(-30200, b);
                break;
            case -30201:
                ProtoWriter.WriteInt32(-30201, b);
                break;
            case -30202:
                ProtoWriter.WriteInt32(-30202, b);
                break;
            case -30203:
                ProtoWriter.WriteInt32(-30203, b);
                break;
            case -30230:
                ProtoWriter.WriteInt32(-30230, b);
                break;
            case -30231:
                ProtoWriter.WriteInt32(-30231, b);
                break;
            case -30300:
                ProtoWriter.WriteInt32(-30300, b);
                break;
            case -40000:
                ProtoWriter.WriteInt32(-40000, b);
                break;
            case -40001:
                ProtoWriter.WriteInt32(-40001, b);
                break;
            case -40002:
                ProtoWriter.WriteInt32(-40002, b);
                break;
            case -40003:
                ProtoWriter.WriteInt32(-40003, b);
                break;
            case -40004:
                ProtoWriter.WriteInt32(-40004, b);
                break;
            case -40005:
                ProtoWriter.WriteInt32(-40005, b);
                break;
            case -40006:
                ProtoWriter.WriteInt32(-40006, b);
                break;
            case -40007:
                ProtoWriter.WriteInt32(-40007, b);
                break;
            // -41001 is the only case between -40007 and -50001, so -40008 through -41000 and
            // -41002 through -50000 reach the default branch.
            case -41001:
                ProtoWriter.WriteInt32(-41001, b);
                break;
            case -50001:
                ProtoWriter.WriteInt32(-50001, b);
                break;
            case -50002:
                ProtoWriter.WriteInt32(-50002, b);
                break;
            // -50004 is the last accepted value. Together with -50003 listed earlier, all four
            // codes from -50001 to -50004 are accepted.
            case -50004:
                ProtoWriter.WriteInt32(-50004, b);
                break;
            default:
                // Any unmatched number, including 0, is passed to protobuf-net's
                // ThrowEnumException as the original enum value, boxed rather than as the int.
                // That call raises an exception instead of writing a value, so nothing follows the
                // 0x08 header already in the writer.
                ProtoBuf.ProtoWriter.ThrowEnumException(b, (object)a);
                break;
        }
    }
}
