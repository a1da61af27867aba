namespace Agilent.Etms.MeasurementDrivers.Interfaces
{
    public enum VernierLevelEnum
    {
        Low,
        Mid,
        High,
        Max,
        Fine_Low,
        Fine_Low_Low,
        Fine_Floor
    }

    public enum IQAttenEnum
    {
        Auto_Coupled,
        Uncoupled
    }

    public enum MxgRfSrcArbState
    {
        Off,
        On,
        Undefined
    }

    public enum MxgRfSrcSpitfireIQModBias
    {
        Off,
        On
    }

    public enum MxgBoardNameEnum
    {
        RF,
        Digital,
        Microwave,
        EXT
    }

    public enum DigModSourceEnum
    {
        External3
    }

    /// <summary>
    /// The names are sent to the instrument as they are. Internal is the default, which the
    /// driver holds until a configuration is set.
    /// </summary>
    public enum IQAutoAttenConfigEnum
    {
        Internal,
        External3
    }
}
