/*
 * Enumerations for rule severity and for coded settings. Each numbers its members consecutively
 * from zero, so a member's value is its position in the list.
 */
namespace PRONTO81
{
    /// <summary>
    /// Error is 0, the default for an unset enum value, and REG's constructor also sets it
    /// explicitly.
    /// </summary>
    public enum RuleLevel
    {
        Error,
        Warning
    }

    /// <summary>
    /// The uint base type lets these members convert to and from uint by a plain cast.
    /// </summary>
    public enum ASSY : uint
    {
        NOT_PROGRAMMED = 0x00,
        QA,
        MIVOLIX_FINAL_PROG,
        PROG_AS_BLANK
    }

    public enum FREQ_PROG : uint
    { 
        NOT_PROGRAMMED = 0x00,
        SGWRITER2,
        AUTHORISED_REP,
        MIVOLIX_DOG
    }

    public enum SPREAD_TYPE : uint
    {
        CENTER_0D = 0x00,
        CENTER_0C,
	    CENTER_0B,
	    CENTER_0A,
	    CENTER_02,
	    CENTER_05,
	    CENTER_07,
	    CENTER_10,
	    CENTER_15,
	    CENTER_20,
	    CENTER_25,
	    CENTER_30,
	    DOWN_0C,
	    DOWN_0A,
	    DOWN_03,
	    DOWN_04,
	    DOWN_05,
	    DOWN_10,
	    DOWN_15,
	    DOWN_20,
	    DOWN_30,
	    DOWN_40,
	    DOWN_50,
        DOWN_60,
        /// <summary>
        /// CENTER members take 0 to 11, DOWN members 12 to 23, and UNDEFINED is 24.
        /// </summary>
        UNDEFINED
    }

    public enum MODULATION_PROFILE : uint
    { 
        TRIANGLE = 0x00,
        /// <summary>
        /// UNDEFINED here is 1, sitting between the defined profiles rather than at the end.
        /// </summary>
        UNDEFINED,
        HERSHEY_KISS,
        SINE
    }

    public enum MODULATION_FREQUENCY : uint
    {
        RATE25p4k = 0x00,
        RATE12p7k,
        RATE8p5k,
        RATE6p3k,
        UNDEFINED
    }

    public enum Model
    {
        SG_8101 = 0x00,
        SG_9101,
        NO_PROGRAM,
        UNDEFINED,
        /// <summary>
        /// This member follows UNDEFINED, so its value is 4.
        /// </summary>
        SG_8018
    }
 
    public enum Function : uint
    {
        OE = 0x00,
        ST,
        NC,
        SSON,
        UNDEFINED
    }

    public enum PKG : uint
    {
        CA = 0x00,
        CB,
        CE,
        CE_AMUSE,
        CG,
        CG_AUTOMOTIVE,
        CG_AMUSE,
        CJ,
        CJ_AUTOMOTIVE,
        UNDEFINED
    }

    public enum FreqTolerance 
    {
        ppm15 = 0x00,
        ppm20,
        ppm50,
        ppm100,
        UNDEFINED
    }

    public enum Temperature : uint
    {
        m20p70 = 0x00,
        m40p85,
        m40p105,
        m40p125,
        UNDEFINED
    }

    public enum RiseFallTime
    {
        Default = 0x00,
        Fast,
        Slow,
        D,
        E,
        F,
        G,
        H,
        J,
        UNDEFINED,
        /// <summary>
        /// Follows UNDEFINED, so it is 10 while UNDEFINED is 9.
        /// </summary>
        EstimatedAsDefault
    }
}
