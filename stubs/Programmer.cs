// Stand-in for the programmer device and the part in its socket: not the real hardware. It holds
// the part's two memory pages, the Vdd mode and the power as static state that a caller sets and
// reads, and answers the four device calls that Module1 makes.

/// <summary>
/// The part in the socket: page 0 is its 24-byte FAMOS memory, page 1 its 32-byte memory.
/// </summary>
internal static class Programmer
{
    internal static byte[] Page0 = new byte[24];
    internal static byte[] Page1 = new byte[32];
    internal static int VddMode;
    internal static bool PowerOn;
}

internal partial class Module1
{
    /// <summary>
    /// Copies page 0 to offset 112 of the structure, page 1 to offset 208.
    /// </summary>
    internal static unsafe int Esp11PROMDataRead(SG8101* pSG8101data, int Page)
    {
        byte* data = (byte*)pSG8101data;
        byte[] cells = Page == 0 ? Programmer.Page0 : Programmer.Page1;
        int offset = Page == 0 ? 112 : 208;
        for (int index = 0; index < cells.Length; index++)
        {
            data[offset + index] = cells[index];
        }
        return 0;
    }

    /// <summary>
    /// Margin-reads Length bytes from Address and compares them with what the structure expects:
    /// for page 0 the final image at 176, for page 1 the copy at 208. The stand-in's cells read
    /// alike at both margins, so Pass changes nothing. Returns 0 when all match, else 1.
    /// </summary>
    internal static unsafe int Esp11MarginLoading(SG8101* pSG8101data, byte Address, byte Length, byte Pass, byte Page)
    {
        byte* data = (byte*)pSG8101data;
        byte[] cells = Page == 0 ? Programmer.Page0 : Programmer.Page1;
        int expected = Page == 0 ? 176 : 208;
        for (int index = Address; index < Address + Length; index++)
        {
            if (cells[index] != data[expected + index])
            {
                return 1;
            }
        }
        return 0;
    }

    internal static int EspVddMode(int VccMode, int Device, int OnOff)
    {
        Programmer.VddMode = VccMode;
        Programmer.PowerOn = OnOff == 1;
        return 0;
    }

    internal static unsafe int Esp11ExitPrg(SG8101* pSG8101data)
    {
        Programmer.PowerOn = false;
        return 0;
    }
}
