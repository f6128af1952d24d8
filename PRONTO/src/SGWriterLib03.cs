/*
 * Collects error and warning messages, and works out PLL divider settings for a requested output
 * clock. Freq holds one frequency with inclusive bounds, and FreqRange holds the band of output
 * frequencies that one output divider can reach. G9P11FrequencyCalculator keeps a table of sixteen
 * such bands. Setting OutputFrequency picks the matching band or bands, settles on one divider,
 * and derives N as output times ODIV over the reference. CalcOutputFrequency works the other way,
 * rebuilding the output from the reference, N and ODIV, so the reference should be set before
 * either direction is used.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PRONTO
{
    public class ErrorWarning
    {
        public void Clear()
        {
            ListErrorMessage.Clear();
            ListWarningMessage.Clear();
        }

        public void AddErrorMessage(string Message)
        {
            ListErrorMessage.Add(Message);
        }

        public void AddWarningMessage(string Message)
        {
            ListWarningMessage.Add(Message);
        }

        private List<string> ListErrorMessage = new List<string>();
        private List<string> ListWarningMessage = new List<string>();

        /// <summary>
        /// These return the live lists, so anything a caller adds through them also changes
        /// CountError and CountWarning.
        /// </summary>
        public List<string> ErrorMessage { get { return ListErrorMessage; } }
        public List<string> WarningMessage { get { return ListWarningMessage; } }

        public int CountError { get { return ErrorMessage.Count; } }
        public int CountWarning { get { return WarningMessage.Count; } }
    }
}

namespace PRONTO
{
    /*入力周波数クラス*/
    class Freq
    {
        private double _freq;
        private double _max_freq;
        private double _min_freq;
        /// <summary>
        /// Both ends are inclusive: with the default 50–800 range, 50 and 800 pass and 800.5 fails.
        /// </summary>
        private bool check_boundary(double freq) {
            if (_min_freq <= freq && freq <= _max_freq) {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Arguments run max, min, default, and the default is stored without a bounds check.
        /// </summary>
        public Freq(double max_freq, double min_freq, double default_freq)
        {
            _max_freq = max_freq;
            _min_freq = min_freq;
            _freq = default_freq;
        }

        public Freq()
        {
            _max_freq = 800f;
            _min_freq = 50f;
            _freq = 156.25f;
        }

        public double Frequency{
            get{
                return _freq;
            }
            set{
                // A value out of bounds is dropped silently and the old frequency stays; SetFreq
                // reports whether the value was taken.
                if (check_boundary(value))
                {
                    _freq = value;
                }
            }
        }

        public double MaxFrequency {
            get {
                return _max_freq;
            }
            set {
                _max_freq = value;
            }
        }
        public double MinFrequency {
            get {
                return _min_freq;
            }
            set {
                _min_freq = value;
            }
        }

        /// <summary>
        /// Returns false and keeps the old value when the text does not parse as a double or lies
        /// outside the bounds.
        /// </summary>
        public Boolean SetFreq(String freq_str)
        {
            double b;

            if (Double.TryParse(freq_str, out b)){
                if(check_boundary(b)){
                    _freq = b;
                    return true;
                }
                else{
                    return false;
                }                
            }            
            else{
                return false;
            }
        }

        public Boolean SetFreq(double freq)
        {
            if (check_boundary(freq))
            {
                _freq = freq;
                return true;
            }
            else
            {
                return false;
            }
        }
    }
    /*ここまで*/

    class FreqRange
    {
        private double f_min;
        private double f_max;
        private int div;
        private byte div_setting;

        public FreqRange(double f_min, double f_max, int div, byte div_setting)
        {
            // The given limits are divided by div, so the stored bounds are output frequencies:
            // 2550 and 3200 with div 16 give 159.375 to 200.
            this.f_min = f_min / div;
            this.f_max = f_max / div;
            this.div = div;
            this.div_setting = div_setting;
        }

        public bool is_inside(double freq)
        {
            // 周波数がレンジ内部にあったらtrue
            // inside=[f_min, f_max) 
            if (f_min <= freq && freq < f_max)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public int Div {
            get {
                return div;
            }
        }

        public byte Div_RegValue
        {
            get
            {
                return div_setting;
            }
        }

        public double FMin
        {
            get
            {
                return f_min;
            }
        }

        public double FMax
        {
            get
            {
                return f_max;
            }
        }
    }

    class G9P11FrequencyCalculator : IFrequencyCalculator
    {
        public Freq OutFreq;
        public Freq RefFreq;
        

        List<FreqRange> range_canditate;
        private FreqRange range_answer; 
               
        /// <summary>
        /// Stays 0 until OutputFrequency is set or N is assigned.
        /// </summary>
        private double _N;               
        public double N {
            get{
                return _N;
            }
            set{
                // Zero and negative values are ignored.
                if (value > 0)
                {
                    _N = value;
                }
            }
        }

        private UInt32 _ODIV;
        public UInt32 ODIV {
            get
            {
                return _ODIV;
            }
            set
            {
                // Any other value is ignored; this set is the same as the divs in freq_range_list.
                if (new List<UInt32> { 4, 5, 6, 7, 8, 10, 12, 14, 16, 20, 24, 28, 32, 40, 48, 56 }.Contains(value))
                {
                    _ODIV = value;
                }
            }
        }

        private FreqRange[] freq_range_list;        

        public G9P11FrequencyCalculator(){
            OutFreq = new Freq(800.01, 49.99, 156.25);
            RefFreq = new Freq(130, 100, 114.144444);
            range_canditate = new List<FreqRange>();
            SetFreqRangeList();
        }

        public void SetFreqRangeList()
        {
            // Each row pairs one ODIV with its register value 0–15. The first and last rows are
            // widened slightly, up to 800.25 at div 4 and down to about 45.52 at div 56. Rows are
            // in ascending div, and adjacent bands overlap, so an output in 50–800 lands in one or
            // two rows.
            freq_range_list = new FreqRange[]{
                new FreqRange(2550, 3201, 4, 0),
                new FreqRange(2550, 3200, 5, 1),
                new FreqRange(2550, 3200, 6, 2),
                new FreqRange(2550, 3200, 7, 3),
                new FreqRange(2550, 3200, 8, 4),
                new FreqRange(2550, 3200, 10, 5),
                new FreqRange(2550, 3200, 12, 6),
                new FreqRange(2550, 3200, 14, 7),
                new FreqRange(2550, 3200, 16, 8),
                new FreqRange(2550, 3200, 20, 9),
                new FreqRange(2550, 3200, 24, 10),
                new FreqRange(2550, 3200, 28, 11),
                new FreqRange(2550, 3200, 32, 12),
                new FreqRange(2550, 3200, 40, 13),
                new FreqRange(2550, 3200, 48, 14),
                new FreqRange(2549, 3200, 56, 15)
            };
        }

        public double ReferenceFrequency 
        {
            get
            {
                return RefFreq.Frequency;
            }
            set
            {
                // Freq drops references outside 100–130 without notice.
                RefFreq.Frequency = value;
            }
        }
        public double OutputFrequency
        {
            get
            {
                return OutFreq.Frequency;
            }
            set
            {
                // Outside 50–800 nothing changes, including ODIV and N. The frequency must be
                // stored before Search_ODIV_Canditate runs, because that method reads it. Example:
                // 156.25 with the default reference falls only in the div-20 band (127.5–160),
                // giving ODIV 20 and N = 156.25 × 20 / 114.144444 ≈ 27.38.
                if (value >= 50 & value <= 800) // Accept only 50~800
                {
                    OutFreq.Frequency = value;
                    Search_ODIV_Canditate();
                    // This writes the field directly and skips the setter's check; every div in
                    // the table is in the allowed set.
                    _ODIV = (UInt32)this.range_answer.Div;
                    _N = OutFreq.Frequency * _ODIV / RefFreq.Frequency;
                }          
            }
        }

        public void CalcOutputFrequency() {
            // The output is rounded to the fewest decimals, from 3 up to 6, that keep the relative
            // error under 5 ppm; for example, 156.2500004 becomes 156.25 at 3 decimals. If no
            // rounding qualifies, OutFreq keeps its old value. Freq also drops a result outside
            // 49.99–800.01.
            double out_freq = (RefFreq.Frequency * N) / ODIV;
            for (int i = 3; i < 7; i++) {
                if (Math.Abs(Math.Round(out_freq, i, MidpointRounding.AwayFromZero) - out_freq) / out_freq < 0.000005) {
                    OutFreq.Frequency = Math.Round(out_freq, i, MidpointRounding.AwayFromZero);
                    return;
                }
            }
        }

        public void Search_ODIV_Canditate()
        {            
            // Candidates are rebuilt on each call in table order, so candidate 0 has the smaller
            // div.
            this.range_canditate.Clear();
            for (int i = 0; i < this.freq_range_list.Length; i++)
            {
                if (this.freq_range_list[i].is_inside(OutFreq.Frequency))
                {
                    this.range_canditate.Add(this.freq_range_list[i]);
                }
            }

            // An output in 50–800 gives one or two candidates; any other count leaves range_answer
            // as it was.
            if (range_canditate.Count == 1)
            {
                this.range_answer = this.range_canditate[0];
            }
            else if (range_canditate.Count == 2)
            {
                this.range_answer = this.Judge_frac0109();
            }
        }

        private FreqRange Judge_frac0109()
        {       
            FreqRange tmpFreqRange;
            

            double frac0;
            double frac1;

            // Each value is the N that candidate would need. The next steps reduce it to its
            // distance from the nearest integer, from 0 to 0.5.
            frac0 = ((this.OutFreq.Frequency * this.range_canditate[0].Div) / this.RefFreq.Frequency);
            frac1 = ((this.OutFreq.Frequency * this.range_canditate[1].Div) / this.RefFreq.Frequency);
            frac0 = frac0 - Math.Floor(frac0);                  
            frac1 = frac1 - Math.Floor(frac1);

            if (0.5 < frac0) {
                frac0 = 1.0 - frac0;
            }
            if (0.5 < frac1)
            {
                frac1 = 1.0 - frac1;
            }

            // An exact integer N wins outright, and candidate 0 is checked first.
            if (frac0 == 0)
            {
                tmpFreqRange = this.range_canditate[0];
            }
            else if (frac1 == 0)
            {
                tmpFreqRange = this.range_canditate[1];
            }
            else if (0.1 <= frac0 && 0.1 <= frac1)
            {
                // When both distances are at least 0.1, the smaller product out × div wins, which
                // is candidate 0. Example: 450 with the reference at 114.144444 gives div 6 (N ≈
                // 23.654, distance 0.346) and div 7 (N ≈ 27.597, distance 0.403), so div 6 is
                // chosen.
                if ((this.OutFreq.Frequency * this.range_canditate[0].Div) < (this.OutFreq.Frequency * this.range_canditate[1].Div))
                {
                    tmpFreqRange = this.range_canditate[0];
                }
                else
                {
                    tmpFreqRange = this.range_canditate[1];
                }
            }
            else if (frac0 < frac1)
            {
                // Here at least one distance is under 0.1, and the candidate farther from an
                // integer is taken: distances 0.05 and 0.3 pick candidate 1, and equal distances
                // pick candidate 0.
                tmpFreqRange = this.range_canditate[1];
            }
            else
            {
                tmpFreqRange = this.range_canditate[0];
            }

            return tmpFreqRange;
        }
    }
}
