// Where a character can be obtained, as MaterialInfoDialog lists it (AcquisitionInfoSlotTemplate shows one route).
public enum AcquisitionRoute
{
    Adventure,
    Superior,
    Event,
    Evolution,
    RubyGacha,
    FameGacha,
    Jackpot,
    Medal,
    Premium,
    HordeWeekly,
    EndlessWeekly,
    EndlessDaily,
}
