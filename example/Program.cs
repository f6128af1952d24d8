using System;
using System.Text;
using PRONTO81;

/// <summary>
/// Plays the host program: fills the settings structures, calls Module1's entry points with a
/// pointer to them and prints what comes back. The part in the socket is the stand-in's.
/// </summary>
internal static unsafe class Program
{
    static string Text(byte* data, int offset)
    {
        var text = new StringBuilder();
        for (int index = offset; data[index] != 0; index++)
        {
            text.Append((char)data[index]);
        }
        return text.ToString();
    }

    static string Hex(byte* data, int offset, int length)
    {
        byte[] bytes = new byte[length];
        for (int index = 0; index < length; index++)
        {
            bytes[index] = data[offset + index];
        }
        return BitConverter.ToString(bytes);
    }

    static void Main()
    {
        // 1. An SG-9101 in package CG, -40 to 105 degC, OE, 1.0 % down spread at 24 MHz.
        SG8101 part = new SG8101();
        byte* data = (byte*)&part;
        *(double*)(data + 16) = 24.0;
        *(int*)(data + 2016) = (int)Model.SG_9101;
        *(int*)(data + 2020) = (int)FreqTolerance.ppm20;
        *(int*)(data + 2024) = (int)PKG.CG;
        *(int*)(data + 2028) = (int)Temperature.m40p105;
        *(int*)(data + 2032) = (int)Function.OE;
        *(int*)(data + 2040) = (int)RiseFallTime.Default;
        *(int*)(data + 2052) = (int)SPREAD_TYPE.DOWN_20;
        *(int*)(data + 2056) = (int)MODULATION_FREQUENCY.RATE25p4k;
        *(int*)(data + 2060) = (int)MODULATION_PROFILE.TRIANGLE;
        Console.WriteLine("1. SG8100ChkPara: {0}", Module1.SG8100ChkPara(&part));
        Console.WriteLine("   order code: {0}", Text(data, 240));
        Console.WriteLine("   error text: {0}", Text(data, 1024));

        // 2. A blank part of that kind in the socket, programmed and checked.
        G9P21_FAMOS famos = G9P21_FAMOS.Instance;
        Programmer.Page0 = famos.GetCorrectDeviceMemory(Model.SG_9101, PKG.CG, FreqTolerance.ppm20, Temperature.m40p105, Function.OE, RiseFallTime.Default);
        Module1.SG8100TestFunction(&part, 2, 1);
        Console.WriteLine("2. power on at Vdd mode {0}: {1}", Programmer.VddMode, Programmer.PowerOn);
        Module1.Esp11PROMDataRead(&part, 0);
        Console.WriteLine("   part read:    {0}", Hex(data, 112, 24));
        Console.WriteLine("   Esp11CalMemPri: {0}", Module1.Esp11CalMemPri(&part, famos));
        Console.WriteLine("   search image: {0}", Hex(data, 144, 24));
        data[528] = 0x3B;
        *(int*)(data + 2064) = (int)FREQ_PROG.SGWRITER2;
        Module1.Esp11CalMemFin(&part, famos);
        Console.WriteLine("   final image (CSEL 0x3B, agency SGWRITER2): {0}", Hex(data, 176, 24));
        for (int index = 0; index < 24; index++)
        {
            Programmer.Page0[index] = data[176 + index];
        }
        *(int*)(data + 2012) = 1;
        Console.WriteLine("   Esp11WriteDataCheck1: {0}", Module1.Esp11WriteDataCheck1(&part));
        Module1.SG8100TestFunction(&part, 2, 0);
        Console.WriteLine("   power on: {0}", Programmer.PowerOn);

        // 3. The spec file of that part.
        Console.WriteLine("3. spec file:");
        Console.Write(famos.GetSpecFile("EXAMPLE-9101"));

        // 4. A four-output part with outputs 0 and 1 programmed, at a 114.285 MHz reference.
        SG8500 clock = new SG8500();
        byte* clockData = (byte*)&clock;
        byte[] memory = { 0x4C, 0x60, 0x00, 0x00, 25 << 2 | 0x02, 9, 0x00, 0x40, 28 << 2, 4 };
        for (int index = 0; index < memory.Length; index++)
        {
            clockData[389 + index] = memory[index];
        }
        *(double*)(clockData + 344) = 114.285;
        int status = Module1.SG8500GetRegValue(&clock);
        Console.WriteLine("4. SG8500GetRegValue: {0}", status);
        Console.WriteLine("   model {0}, VCC {1}, OE polarity {2}, output disable {3}, I2C address 0x{4:X2}",
            (PRONTO.Model)(*(int*)(clockData + 40)), (PRONTO.VCC)(*(int*)(clockData + 52)),
            (PRONTO.OE_Polarity)(*(int*)(clockData + 44)), (PRONTO.OUT_Disable)(*(int*)(clockData + 48)), *(int*)(clockData + 60));
        Console.WriteLine("   outputs: {0} MHz, {1} MHz", *(double*)(clockData + 312), *(double*)(clockData + 320));

        // 5. The frequency range of an SG-8002 setting: device 0, 50 MHz, supply 1, package 0, rank 1.
        int vdd = 1, xMin = 0;
        int range = Module1.ChkFrqRange(0, 50.0, &vdd, 0, 1, &xMin);
        Console.WriteLine("5. ChkFrqRange: {0}, *pVdd {1}, *pXMin {2}", range, vdd, xMin);
    }
}
