/*
 * Converts between an output frequency, a reference frequency, a divider exponent ODIV and a
 * multiplier N, where output = reference × N / 2^(ODIV+1); N is also exposed as integer and
 * fractional register fields. All methods share the four private fields. ReferenceFrequency must
 * be set before CalcPLLSettings, CalcOutputFrequency or the N setter, which read it;
 * CalcReferenceFrequency derives it instead.
 */
using System;

namespace PRONTO81
{
    class G9P21_FrequencyCalculator
    {
        public void CalcPLLSettings(Double OutputFrequency)
        {
            _OutputFrequency = OutputFrequency;

            // Out-of-range requests keep the requested output but clamp ODIV and N to the nearest
            // edge, so OutputFrequency and VCOFreq no longer agree with N.
            if (_OutputFrequency > 170.0)
            {
                _ODIV = 0;
                _N = 170.0 * Math.Pow(2.0, _ODIV + 1) / _ReferenceFrequency;
                return;
            }
            if (_OutputFrequency < 0.67)
            {
                _ODIV = 7;
                _N = 0.67 * Math.Pow(2.0, _ODIV + 1) / _ReferenceFrequency;
                return;
            }

            _ODIV = 0;
            // Raises ODIV until VCOFreq lies within 170–340, e.g. a request of 50 gives 100 at
            // ODIV 0 and 200 at ODIV 1.
            while (VCOFreq < 170.0 || VCOFreq > 340.0)
            {
                _ODIV++;
                if (_ODIV == 7)
                {
                    break;
                }
            }
            _N = VCOFreq / _ReferenceFrequency;

        }

        public void CalcReferenceFrequency(UInt32 ODIV, UInt32 NINT_REG, UInt32 NFRAC_REG, Double OutputFrequency)
        {
            _OutputFrequency = OutputFrequency;
            _ODIV = ODIV;
            // N is rebuilt from the fields as NINT_REG + 6 plus NFRAC_REG / 2^19, plus half a
            // fractional step (2^-20).
            _N = (Double)NINT_REG + 6 + NFRAC_REG / Math.Pow(2.0, 19.0) + Math.Pow(2.0, -20.0);
            _ReferenceFrequency = _OutputFrequency * Math.Pow(2.0, _ODIV + 1) / _N;
        }

        public void CalcOutputFrequency(UInt32 ODIV, UInt32 NINT_REG, UInt32 NFRAC_REG)
        {
            _ODIV = ODIV;
            _N = (Double)NINT_REG + 6 + NFRAC_REG / Math.Pow(2.0, 19.0) + Math.Pow(2.0, -20.0);
            _OutputFrequency = _ReferenceFrequency * _N / Math.Pow(2.0, _ODIV + 1);
        }


        public Double N
        {
            set
            {
                _N = value;
                // Only the output follows a new N; ODIV and the reference are kept.
                _OutputFrequency = _N * _ReferenceFrequency / Math.Pow(2.0, _ODIV + 1);
            }
            get
            {
                return _N;
            }
        }

        public UInt32 NINT_REG
        {
            get
            {
                // Inverse of the +6 offset, e.g. N = 30.25 gives 24.
                return (UInt32)(Math.Floor(_N) - 6);
            }
        }

        public UInt32 NFRAC_REG
        {
            get
            {
                // Subtracting 0.5 before rounding takes the fraction scaled by 2^19 down to a
                // whole step.
                return (UInt32)Math.Round((_N - Math.Floor(_N)) * Math.Pow(2.0, 19.0) - 0.5);
            }
        }

        public Double VCOFreq
        {
            get
            {
                return _OutputFrequency * Math.Pow(2.0, _ODIV + 1);
            }
        }

        public UInt32 ODIV_REG
        {
            get
            {
                return _ODIV;
            }
        }


        public Double ReferenceFrequency
        {
            get
            {
                return _ReferenceFrequency;
            }

            set
            {
                _ReferenceFrequency = value;
            }
        }

        public Double OutputFrequency
        {
            get
            {
                return _OutputFrequency;
            }
        }

        #region Private member variables
        private UInt32 _ODIV = 0;
        private Double _N = 0;
        private Double _OutputFrequency = 0.0;
        private Double _ReferenceFrequency = 0.0;
        #endregion

    }
}
