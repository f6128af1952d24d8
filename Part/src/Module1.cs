internal partial class Module1
{
    /// <summary>
    /// Rounds half away from zero. The cast truncates toward zero, so the fraction keeps the sign
    /// of x. For example, 2.5 gives whole 2 and fraction 0.5, so it returns 3. For -2.5 it gives
    /// whole -2 and fraction -0.5, so it returns -3. For -2.4 it returns -2.
    /// </summary>
    internal static int int45(double x)
    {
        int whole = (int)x;
        double fraction = x - whole;
        if (0d <= x)
        {
            return 0.5 <= fraction ? whole + 1 : whole;
        }
        return fraction <= -0.5 ? whole - 1 : whole;
    }

    internal static unsafe int ChkFrqRange(int Device, double Fin, int* pVdd, int Pack, int Rank, int* pXMin)
    {
        if (Device == 0 || Device == 1)
        {
            // The range check is written as a negation, so a NaN Fin fails here and returns -1. In
            // the range check for other devices, a NaN Fin would pass.
            if (!(1d <= Fin && Fin <= 125d))
            {
                return -1;
            }
            if (Device == 1)
            {
                if (Rank == 3)
                {
                    return -4;
                }
                switch (Pack)
                {
                    case 1:
                    case 2:
                    case 4:
                    case 5:
                    case 6:
                    case 7:
                    case 8:
                    case 9:
                        return -2;
                }
                // On Device 1, the 55 limit applies only to Rank 2 with *pVdd 0; other ranks pass
                // this check at any in-range Fin.
                if (*pVdd == 0 && Rank == 2 && 55d < Fin)
                {
                    return -3;
                }
            }
            else
            {
                if (Pack == 9)
                {
                    return -2;
                }
                // These per-Pack frequency caps apply only to Rank 3 or 0. With *pVdd 0 and Pack
                // 5, for example, a Fin of 41 returns -3 while 40 passes.
                if (Rank == 3 || Rank == 0)
                {
                    if (Pack == 1)
                    {
                        return -2;
                    }
                    if (*pVdd == 0)
                    {
                        if ((Pack == 0 || Pack == 2 || Pack == 3 || Pack == 4) && 55d < Fin)
                        {
                            return -3;
                        }
                        if (Pack == 5 && 40d < Fin)
                        {
                            return -3;
                        }
                        if ((Pack == 6 || Pack == 7 || Pack == 8) && 27d < Fin)
                        {
                            return -3;
                        }
                    }
                }
                // This check runs for every Rank, so Packs 7 and 8 with *pVdd 0 are capped at 80
                // even when the tighter Rank 0/3 cap of 27 did not apply.
                if (*pVdd == 0 && (Pack == 7 || Pack == 8) && 80d < Fin)
                {
                    return -3;
                }
            }
            *pXMin = 1;
            // *pXMin starts at 1 and drops to 0 only for *pVdd 1 or 2 at Fin of 60 or more. *pVdd
            // is then set from Fin: at or below 66.7 it becomes 2, above it becomes 1. For
            // example, *pVdd 1 with Fin 50 becomes 2 with *pXMin 1, and *pVdd 2 with Fin 70
            // becomes 1 with *pXMin 0. Any other *pVdd is left as is.
            switch (*pVdd)
            {
                case 1:
                    if (60d <= Fin)
                    {
                        *pXMin = 0;
                    }
                    if (Fin <= 66.7)
                    {
                        *pVdd = 2;
                    }
                    break;
                case 2:
                    if (60d <= Fin)
                    {
                        *pXMin = 0;
                    }
                    if (66.7 < Fin)
                    {
                        *pVdd = 1;
                    }
                    break;
            }
        }
        else
        {
            if (Fin < 1d || Fin > 166d)
            {
                return -1;
            }
            if (Device == 2)
            {
                if (Pack == 0 || Pack == 1 || Pack == 2 || Pack == 3)
                {
                    return -2;
                }
            }
            else if (Device == 3 && Pack < 9)
            {
                return -2;
            }
        }
        return 0;
    }

    /// <summary>
    /// Copies field by field through raw offsets. It moves 20 doubles from offsets 0 to 160
    /// (skipping 48), then 34 ints from 168 to 312 (skipping 224, 248 and 308). The destination
    /// keeps its own bytes at the skipped offsets.
    /// </summary>
    internal static unsafe void SG8002pCP(SG8002* pSGDST, SG8002* pSGSRC)
    {
        byte* destination = (byte*)pSGDST;
        byte* source = (byte*)pSGSRC;
        for (int offset = 0; offset <= 160; offset += 8)
        {
            if (offset != 48)
            {
                *(double*)(destination + offset) = *(double*)(source + offset);
            }
        }
        for (int offset = 168; offset <= 312; offset += 4)
        {
            if (offset != 224 && offset != 248 && offset != 308)
            {
                *(int*)(destination + offset) = *(int*)(source + offset);
            }
        }
    }

    internal static void EspPrgVdd(int Device, int HW, int LPT)
    {
    }

    internal static void EspPrgWave(int LPT)
    {
    }

    internal static double EspMeasureFrq(int fmode, int LPT)
    {
        return -1d;
    }

    internal static unsafe void SGCapTrim(SG8002* pSGDATA, int HW, int LPT)
    {
    }

    internal static unsafe int SGChkIdd(SG8002* pSGDATA, int LPT)
    {
        return 0;
    }

    internal static unsafe int SGChkPin(SG8002* pSGDATA, int LPT)
    {
        return 0;
    }

    internal static unsafe int SGChkVsta(SG8002* pSGDATA, int LPT)
    {
        return 0;
    }

    internal static unsafe int SGChkVddMinMax(SG8002* pSGDATA, int LPT)
    {
        return 0;
    }

    /// <summary>
    /// Decodes the 32-byte register image at offset 389 through the shared instance. It writes the
    /// decoded address, four output frequencies (offsets 312 to 336), model, VCC, OE polarity and
    /// output-disable settings back into the struct.
    /// </summary>
    internal static unsafe int SG8500GetRegValue(SG8500* pSG8500data)
    {
        byte* data = (byte*)pSG8500data;
        int status = 0;
        byte[] memory = new byte[32];
        PRONTO.G9P11_FAMOS famos = PRONTO.G9P11_FAMOS.Instance;
        for (int index = 0; index < 32; index++)
        {
            memory[index] = data[389 + index];
        }
        famos.Memory2RegValue(memory);
        // The reference frequency is assigned after Memory2RegValue and before the four
        // GetOutputFrequency reads; this order is kept.
        famos.ReferenceFrequency = *(double*)(data + 344);
        *(int*)(data + 60) = (int)famos.GetI2C_SlvAdrs;
        *(double*)(data + 312) = famos.GetOutputFrequency()[0];
        *(double*)(data + 320) = famos.GetOutputFrequency()[1];
        *(double*)(data + 328) = famos.GetOutputFrequency()[2];
        *(double*)(data + 336) = famos.GetOutputFrequency()[3];
        *(int*)(data + 40) = (int)famos.GetDUTModel();
        *(int*)(data + 52) = (int)famos.GetVCC;
        *(int*)(data + 44) = (int)famos.GetOE_Polarity;
        *(int*)(data + 48) = (int)famos.GetOUT_Disable;
        // Bit 8 of the status is set if byte 356 already holds any nonzero value, or if the
        // decoded memory is not blank. Only the second case also sets bit 8 in byte 356. For
        // example, byte 356 at 1 with blank memory returns 8 and leaves the byte at 1.
        if (data[356] != 0)
        {
            status = status | 8;
        }
        if (!famos.isFstProgrammedAsBlank())
        {
            status = status | 8;
            data[356] = (byte)(data[356] | 8);
        }
        return status;
    }

    /// <summary>
    /// Copies the 24 bytes at offset 112 and decodes them, then reads the selected settings from
    /// the ints at 2016 to 2060. It writes the 24-byte CSEL search image to offset 144 and the
    /// product name to offset 240.
    /// </summary>
    internal static unsafe int Esp11CalMemPri(SG8101* pSG8101data, PRONTO81.G9P21_FAMOS G9P21data)
    {
        byte* data = (byte*)pSG8101data;
        int result = 0;
        byte[] memory = new byte[24];
        for (int index = 0; index < 24; index++)
        {
            memory[index] = data[112 + index];
        }
        PRONTO81.Model model = (PRONTO81.Model)(*(int*)(data + 2016));
        PRONTO81.FreqTolerance tolerance = (PRONTO81.FreqTolerance)(*(int*)(data + 2020));
        PRONTO81.PKG package = (PRONTO81.PKG)(*(int*)(data + 2024));
        PRONTO81.Temperature temperature = (PRONTO81.Temperature)(*(int*)(data + 2028));
        PRONTO81.Function function = (PRONTO81.Function)(*(int*)(data + 2032));
        PRONTO81.RiseFallTime riseFallTime = (PRONTO81.RiseFallTime)(*(int*)(data + 2040));
        PRONTO81.SPREAD_TYPE spreadType = (PRONTO81.SPREAD_TYPE)(*(int*)(data + 2052));
        PRONTO81.MODULATION_FREQUENCY modulationFrequency = (PRONTO81.MODULATION_FREQUENCY)(*(int*)(data + 2056));
        PRONTO81.MODULATION_PROFILE modulationProfile = (PRONTO81.MODULATION_PROFILE)(*(int*)(data + 2060));
        G9P21data.Memory2RegValue(memory);
        if (G9P21data.DecodeDUTModel() != model)
        {
            result = 1;
        }
        // This test runs after the model check, so result 2 overrides result 1 when both apply.
        if (!G9P21data.IsBlank4SecondWrite() && *(int*)(data + 1944) != 0)
        {
            result = 2;
        }
        // The returned array must hold at least 24 bytes, or the copy below throws.
        byte[] searchMemory = G9P21data.GetMemory4CSELSearchGUI(model, package, false, tolerance, temperature, function, riseFallTime, *(double*)(data + 16), spreadType, modulationFrequency, modulationProfile);
        for (int index = 0; index < 24; index++)
        {
            data[144 + index] = searchMemory[index];
        }
        Esp11GetOrderCode(pSG8101data, G9P21data);
        return result;
    }

    internal static unsafe int Esp11CalRegCSCL(SG8101* pSG8101data, PRONTO81.G9P21_FAMOS G9P21data)
    {
        byte* data = (byte*)pSG8101data;
        // The agency is applied before RegisterCSEL, in that order; the method always returns 0.
        G9P21data.SetAgency((uint)(*(int*)(data + 2064)));
        G9P21data.RegisterCSEL(data[528]);
        return 0;
    }

    internal static unsafe int Esp11CalMemFin(SG8101* pSG8101data, PRONTO81.G9P21_FAMOS G9P21data)
    {
        byte* data = (byte*)pSG8101data;
        // The agency and CSEL from the struct are applied first, so the 24-byte writer image
        // copied to offset 176 is taken after them.
        Esp11CalRegCSCL(pSG8101data, G9P21data);
        byte[] memory = G9P21data.GetMemory4SGWriterII();
        for (int index = 0; index < 24; index++)
        {
            data[176 + index] = memory[index];
        }
        return 0;
    }

    /// <summary>
    /// Divides by 4 and then folds values above 31 down by 30. For example, 100 gives 25, 128 gives
    /// 32 and then 2, and 255 gives 63 and then 33, so results range from 0 to 33.
    /// </summary>
    internal static byte SG81Fam2RegNum(byte FAMOS)
    {
        byte registerNumber = (byte)(FAMOS / 4);
        if (registerNumber > 31)
        {
            registerNumber = (byte)(registerNumber - 30);
        }
        return registerNumber;
    }

    internal static unsafe int Esp11Prom1stDataReadML(SG8101* pSG8101data)
    {
        int result = 0;
        // The PROM read comes first. Margin loading then checks the seven addresses 2, 6, …, 26,
        // and the loop keeps going after a failure, so every address is checked and result is 1 if
        // any failed.
        Esp11PROMDataRead(pSG8101data, 1);
        for (int index = 0; index < 7; index++)
        {
            byte address = (byte)(index * 4 + 2);
            if (Esp11MarginLoading(pSG8101data, address, 4, 0, 1) != 0)
            {
                result = 1;
            }
        }
        return result;
    }

    internal static unsafe int Esp11WriteDataCheck1(SG8101* pSG8101data)
    {
        int result = 0;
        // When the int at offset 2012 is not 1, nothing is checked and 0 is returned. Otherwise
        // each of the five ranges is checked in both passes 0 and 1.
        if (*(int*)((byte*)pSG8101data + 2012) == 1)
        {
            for (byte pass = 0; pass < 2; pass++)
            {
                if (Esp11MarginLoading(pSG8101data, 1, 1, pass, 0) != 0)
                {
                    result = 1;
                }
                if (Esp11MarginLoading(pSG8101data, 5, 4, pass, 0) != 0)
                {
                    result = 1;
                }
                if (Esp11MarginLoading(pSG8101data, 9, 3, pass, 0) != 0)
                {
                    result = 1;
                }
                if (Esp11MarginLoading(pSG8101data, 16, 4, pass, 0) != 0)
                {
                    result = 1;
                }
                if (Esp11MarginLoading(pSG8101data, 20, 4, pass, 0) != 0)
                {
                    result = 1;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Writes the product name of the current settings at offset 240 as ASCII, NUL-terminated.
    /// </summary>
    internal static unsafe int Esp11GetOrderCode(SG8101* pSG8101data, PRONTO81.G9P21_FAMOS G9P21data)
    {
        WriteText((byte*)pSG8101data + 240, 64, G9P21data.GetProductName());
        return 0;
    }

    /// <summary>
    /// Writes the recorded error messages at offset 1024, one a line, and returns their count.
    /// </summary>
    internal static unsafe int Esp11CheckDLLError(SG8101* pSG8101data, PRONTO81.G9P21_FAMOS G9P21data)
    {
        // The returned count comes from CountError, not from the number of lines written, and the
        // joined text is cut to 511 characters.
        WriteText((byte*)pSG8101data + 1024, 512, string.Join("\r\n", G9P21data.ErrorWarning.ErrorMessage));
        return G9P21data.ErrorWarning.CountError;
    }

    /// <summary>
    /// Writes the text as ASCII into a field of size bytes; it is cut to leave room for the NUL.
    /// </summary>
    private static unsafe void WriteText(byte* destination, int size, string text)
    {
        // Encoding.ASCII replaces characters outside ASCII with '?'.
        byte[] bytes = System.Text.Encoding.ASCII.GetBytes(text);
        // Keeps the last byte for the terminator. A 70-character text in a 64-byte field writes 63
        // bytes with the NUL at index 63, and an empty text writes only the NUL. The size must be
        // at least 1.
        int length = System.Math.Min(bytes.Length, size - 1);
        for (int index = 0; index < length; index++)
        {
            destination[index] = bytes[index];
        }
        destination[length] = 0;
    }

    /// <summary>
    /// Uses the shared instance. It loads the memory built for the selected settings and runs the
    /// CSEL search only for the errors it records; the search image itself is discarded. It then
    /// reports those errors at offset 1024 and the product name at offset 240, and returns the
    /// error count.
    /// </summary>
    internal static unsafe int SG8100ChkPara(SG8101* pSG8101data)
    {
        byte* data = (byte*)pSG8101data;
        PRONTO81.G9P21_FAMOS famos = PRONTO81.G9P21_FAMOS.Instance;
        PRONTO81.Model model = (PRONTO81.Model)(*(int*)(data + 2016));
        PRONTO81.FreqTolerance tolerance = (PRONTO81.FreqTolerance)(*(int*)(data + 2020));
        PRONTO81.PKG package = (PRONTO81.PKG)(*(int*)(data + 2024));
        PRONTO81.Temperature temperature = (PRONTO81.Temperature)(*(int*)(data + 2028));
        PRONTO81.Function function = (PRONTO81.Function)(*(int*)(data + 2032));
        PRONTO81.RiseFallTime riseFallTime = (PRONTO81.RiseFallTime)(*(int*)(data + 2040));
        PRONTO81.SPREAD_TYPE spreadType = (PRONTO81.SPREAD_TYPE)(*(int*)(data + 2052));
        PRONTO81.MODULATION_FREQUENCY modulationFrequency = (PRONTO81.MODULATION_FREQUENCY)(*(int*)(data + 2056));
        PRONTO81.MODULATION_PROFILE modulationProfile = (PRONTO81.MODULATION_PROFILE)(*(int*)(data + 2060));
        byte[] memory = famos.GetCorrectDeviceMemory(model, package, tolerance, temperature, function, riseFallTime);
        famos.Memory2RegValue(memory);
        famos.GetMemory4CSELSearchGUI(model, package, false, tolerance, temperature, function, riseFallTime, *(double*)(data + 16), spreadType, modulationFrequency, modulationProfile);
        int result = Esp11CheckDLLError(pSG8101data, famos);
        Esp11GetOrderCode(pSG8101data, famos);
        return result;
    }

    internal static unsafe int SG8100TestFunction(SG8101* pSG8101data, int VccMode, int OnOff)
    {
        // OnOff values other than 0 and 1 do nothing; the return is always 0.
        switch (OnOff)
        {
            case 0:
                Esp11ExitPrg(pSG8101data);
                break;
            case 1:
                EspVddMode(VccMode, 2, 1);
                break;
        }
        return 0;
    }

    internal static unsafe int ChkDotNetVersion(DNVersion* rsDNversion)
    {
        System.Version version = System.Environment.Version;
        if (version != null)
        {
            int* fields = (int*)rsDNversion;
            // Writes Build first, then Major, Minor and Revision, so the order differs from the
            // usual version order. System.Version reports -1 for a Build or Revision component
            // that is not defined.
            fields[0] = version.Build;
            fields[1] = version.Major;
            fields[2] = version.Minor;
            fields[3] = version.Revision;
        }
        return 0;
    }

    internal static void UsbBufferLengthChk(int CommType, int InLength, int OutLength)
    {
    }
}
