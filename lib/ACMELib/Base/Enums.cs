/*
 * Enumerations of device input kinds, line-in sources, output speaker positions and sides.
 */
namespace ACME.Base
{
    /// <summary>
    /// Input kinds in device order; ranges are compared with &lt;= and &gt;=.
    /// </summary>
    public enum InputType
    {
        HIGH,
        AUX,
        USB,
        SPDIF,
        DR_CARD_READER,
        /// <summary>
        /// EXT_INPUT_BEGIN and EXT_INPUT_END have the values 5 and 6, and inserting a member
        /// earlier shifts every later value.
        /// </summary>
        EXT_INPUT_BEGIN,
        EXT_INPUT_END,
        BT,
        BT_AAC,
    }

    public enum LineInSourceType
    {
        LineInput1,
        LineInput2,
        BT,
        USB,
        SPDIF,
    }

    public enum OutputType
    {
        /// <summary>
        /// None is 0, so an OutputType that is never set reads as None.
        /// </summary>
        None,
        FL_Tweeter,
        FL_Mid,
        FL_Woofer,
        FL_Full,
        FR_Tweeter,
        FR_Mid,
        FR_Woofer,
        FR_Full,
        RL_Full,
        RR_Full,
        BL_Full,
        BR_Full,
        Center,
        Subwoofer,
    }

    public enum Side
    {
        Default,
        Left,
        Right,
        Both,
    }
}
