/*
 * Declares the shared enumerations and a frequency interface with four settable properties;
 * nothing here has behaviour of its own.
 */
using PRONTO;

namespace PRONTO
{
    public enum Model
    {
        VG7050EAN,
        VG7050EBN,
        VG7050ECN,
        SG_8503CA,
        SG_8504CA,
        SG_8506CA,
        UNDEFINED,
    }

    public enum VCC : uint
    {
        Vcc2p5 = 0, Vcc3p3 = 1,
    }

    public enum OE_Polarity : uint
    {
        Negative = 0, Positive = 1
    }

    public enum OUT_Disable : uint
    {
        OUT_L = 0, Hi_Z = 1
    }

    /// <summary>
    /// Error is 0, and REG's constructor assigns it as every register's starting level.
    /// </summary>
    public enum RuleLevel : int
    {
        Error = 0, Warning = 1
    }

}

namespace PRONTO
{
    public interface IFrequencyCalculator
    {
        uint ODIV { get; set; }
        double N { get; set; }
        double ReferenceFrequency { get; set; }
        double OutputFrequency { get; set; }
    }
}
