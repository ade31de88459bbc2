/*
 * Edits a double in a DomainUpDown-style box. Each keystroke is screened by a character state
 * machine in ControlTextChanged, which falls back to the last accepted text on a rejected
 * character, then parses and range-checks the result into val. Losing focus runs
 * ControlValidating, which either replaces bad text and shows a warning icon or leaves it and
 * shows an error icon. The up and down buttons step along a grid anchored at Minimum. Every change
 * of val goes through Link, which mirrors it into the double at pValue. The textChange flag stops
 * text set by code from being screened again.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace Quabeto.VisualClearWin
{
    /// <summary>
    /// Displays a 64-bit-wide float value; value can be entered and changed in the text box, or via the UpDown buttons
    /// </summary>
    [ToolboxBitmap(typeof(NumericUpDown))]
    [DefaultProperty("Value")]
    public class Double_UpDown : DomainUpDown
    {
        System.ComponentModel.Container components = null;

        /// <summary>
        /// When not null, Link writes every new val into this double and then calls
        /// Dlg.RefreshDouble with it, so Dlg must be set whenever this is.
        /// </summary>
        internal unsafe double* pValue;
        internal bool autoRefresh;

        /// <summary>
        /// Created in InitializeComponent and disposed in Dispose. It shows messages when
        /// AutoCorrect is off, and warningProvider shows them when it is on.
        /// </summary>
        public ErrorProvider errorProvider;
        public ErrorProvider warningProvider;

        /// <summary>
        /// Makes a new object
        /// </summary>
        public Double_UpDown()
        {
            InitializeComponent();
        }

        /// <summary>
        /// VCW internal
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                // Both providers are created in the constructor, so they are disposed here along
                // with the container.
                errorProvider.Dispose();
                warningProvider.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Loads the two provider icons from resources under the given names and wires the three
        /// event handlers that make up the control's behaviour.
        /// </summary>
        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Double_UpDown));
            this.errorProvider = new System.Windows.Forms.ErrorProvider();
            this.warningProvider = new System.Windows.Forms.ErrorProvider();
            // 
            // errorProvider
            // 
            this.errorProvider.Icon = ((System.Drawing.Icon)(resources.GetObject("errorProvider.Icon")));
            // 
            // warningProvider
            // 
            this.warningProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
            this.warningProvider.Icon = ((System.Drawing.Icon)(resources.GetObject("warningProvider.Icon")));

            this.Validating += new System.ComponentModel.CancelEventHandler(this.ControlValidating);
            this.Enter += new EventHandler(this.ControlEnter);
            this.TextChanged += new EventHandler(this.ControlTextChanged);
        }

        /// <summary>
        /// Holds the last accepted text, which a rejected keystroke restores.
        /// </summary>
        private string last = "";
        /// <summary>
        /// Cleared around every assignment to Text made by code, so ControlTextChanged does not
        /// screen text the control wrote itself.
        /// </summary>
        private bool textChange = true;

        private int sigFigs = 7;
        /// <summary>
        /// The number of decimal figures in the significand. Maximum value is 15.
        /// </summary>
        [Category("Data")]
        [Description("The number of decimal figures in the significand. Maximum value is 15.")]
        [DefaultValue(7)]
        public int SigFigs
        {
            get
            {
                return sigFigs;
            }
            set
            {
                // Values below 1 become 1 and values above 16 become 16. The count limits the
                // digits ControlTextChanged accepts, not the digits Value displays.
                sigFigs = value;
                if (sigFigs < 1) sigFigs = 1;
                else if (sigFigs > 16) sigFigs = 16;
            }
        }
        private int expFigs = 0;
        /// <summary>
        /// The number of decimal figures in the exponent; usually 0, or 2.
        /// </summary>
        [Description("The number of decimal figures in the exponent; usually 0, or 2.")]
        [Category("Data")]
        [DefaultValue(0)]
        public int ExpFigs
        {
            get
            {
                return expFigs;
            }
            set
            {
                // Clamped to 0..2. With 0, ControlTextChanged refuses any 'e' or 'E', so no
                // exponent can be typed.
                expFigs = value;
                if (expFigs < 0) expFigs = 0;
                else if (expFigs > 2) expFigs = 2;
            }
        }
        private decimal minimum = new decimal(0);
        /// <summary>
        /// The upper limit for permitted values. Use a decimal value (no exponent part).
        /// </summary>
        [Description("The upper limit for permitted values. Use a decimal value (no exponent part).")]
        [Category("Data")]
        [DefaultValue(100.0)]
        public decimal Maximum
        {
            get
            {
                return maximum;
            }
            set
            {
                maximum = value;
                // A maximum set below the current minimum swaps the two, so minimum <= maximum
                // holds after either setter.
                if (maximum < minimum)
                {
                    decimal tmp = maximum;
                    maximum = minimum;
                    minimum = tmp;
                }
                // Only val is pulled down here. The displayed text is not rewritten.
                if (val > (Double)maximum) val = (Double)maximum;
            }
        }
        private decimal maximum = new decimal(100);
        /// <summary>
        /// The lower limit for permitted values. Use a decimal value (no exponent part).
        /// </summary>
        [Category("Data")]
        [Description("The lower limit for permitted values. Use a decimal value (no exponent part).")]
        [DefaultValue(0.0)]
        public decimal Minimum
        {
            get
            {
                return minimum;
            }
            set
            {
                minimum = value;
                if (maximum < minimum)
                {
                    decimal tmp = maximum;
                    maximum = minimum;
                    minimum = tmp;
                }
                if (val < (Double)minimum) val = (Double)minimum;
            }
        }
        private decimal increment = new decimal(1);
        /// <summary>
        /// The amount to increase/decrease on each button click.
        /// </summary>
        [Category("Data")]
        [Description("The amount to increase/decrease on each button click.")]
        [DefaultValue(1.0)]
        public decimal Increment
        {
            get
            {
                return increment;
            }
            set
            {
                increment = value;
                // The sign is dropped, so the down button always moves down.
                if (increment < new decimal(0)) increment = -increment;
            }
        }
        private bool autoCorrect = true;
        /// <summary>
        /// Automatically corrects and warns of invalid and out of range input when focus is lost.
        /// </summary>
        [DefaultValue(true)]
        [Description("Automatically corrects and warns of invalid and out of range input when focus is lost.")]
        [Category("Data")]
        public bool AutoCorrect
        {
            get
            {
                return autoCorrect;
            }
            set
            {
                autoCorrect = value;
            }
        }
        /// <summary>
        /// Hidden, required internally.
        /// </summary>
        [Browsable(false)]
        public int Items
        {
            // Always reads 0 and ignores writes, and is hidden from the property grid.
            get
            {
                return 0;
            }
            set
            {
            }
        }

        private double val = 0.0;
        /// <summary>
        /// The current double value.
        /// </summary>
        [Category("Data")]
        [Description("The current double value.")]
        [DefaultValue(0.0)]
        public double Value
        {
            get
            {
                return val;
            }
            set
            {
                val = value;
                // Equal bounds mean no range limit, as in every range check in this class.
                if (maximum > minimum)
                {
                    if (val > (Double)maximum) val = (Double)maximum;
                    else if (val < (Double)minimum) val = (Double)minimum;
                }
                Link();
                // Suppresses screening so the text produced by ToString is shown as is, even if it
                // has more digits than SigFigs allows.
                textChange = false;
                try
                {
                    this.Text = val.ToString();
                } catch
                {
                    this.Text = "";
                    // Code 4 marks a failed text update. The other codes are 0 for a good parse, 1
                    // for unparseable text, 2 for below minimum and 3 for above maximum.
                    iostat = 4;
                }
                textChange = true;
            }
        }

        private int iostat = 0;
        /// <summary>
        /// Value of 0 if the last entered data was converted properly; != 0 indicates a problem (eg. out of range, invalid input, etc.)
        /// </summary>
        public int ioStat
        {
            get
            {
                return iostat;
            }
        }

        /// <summary>
        /// VCW internal
        /// </summary>
        internal Dialog Dlg = null;

        /// <summary>
        /// Walks the new text one character at a time. Mode 0 expects a sign or the first digit,
        /// mode 2 is the integer part, mode 3 the fraction, mode 4 just after 'e', and mode 5 the
        /// exponent digits. sc counts significant digits and ec counts exponent digits.
        /// </summary>
        private void ControlTextChanged(object sender, EventArgs e)
        {
            if (!textChange) return;

            string nt = this.Text;
            int mode = 0;
            int sc = 0;
            int ec = 0;

            bool mm = maximum > minimum;
            // A minus sign is accepted only when the range reaches below zero or is unlimited, and
            // a plus sign only when it reaches zero or above.
            bool minlt0 = !mm || minimum < new decimal(0);
            bool maxge0 = !mm || maximum >= new decimal(0);

            for (int i = 0; i < nt.Length; i++) {
                char c = nt[i];
                bool rs = false;	// reset

                bool d = c >= '0' && c <= '9';
                // Zeros before the first nonzero digit do not count toward SigFigs. With SigFigs
                // 3, "0.0123" counts only 1, 2 and 3, so a following '4' is rejected.
                bool d_isnonzerosigfig = c > '0' || sc > 0;

                switch (mode)
                {
                case 0:	// should be a number
                    if (maxge0 && c == '+' || minlt0 && c == '-') mode = 1;
                    else if (!d) rs = true;
                    else {
                        if (c > '0') sc = 1;
                        mode = 2;
                    }
                    break;
                case 1:	// done sign
                    // sc is still 0 in mode 1, so the first digit after a sign is always accepted.
                    if (!d) rs = true;
                    else if (sc < sigFigs) {
                        if (d_isnonzerosigfig) sc++;
                        mode = 2;
                    }
                    else rs = true;
                    break;
                case 2:	// after sign
                    // The decimal point is the culture's own, as TryParse below reads it.
                    if (c == System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator[0]) mode = 3;
                    else if (expFigs > 0 && (c == 'e' || c == 'E')) mode = 4;
                    else if (!d) rs = true;
                    else if (sc < sigFigs) {
                        if (d_isnonzerosigfig) sc++;
                    }
                    else rs = true;
                    break;
                case 3:	// after DP
                    if (expFigs > 0 && (c == 'e' || c == 'E')) mode = 4;
                    else if (!d) rs = true;
                    else if (sc < sigFigs) {
                        if (d_isnonzerosigfig) sc++;
                    }
                    else rs = true;
                    break;
                case 4:	// after exp
                    if (c == '+' || c == '-') mode = 5;
                    else if (!d) rs = true;
                    else {
                        if (c > '0') ec = 1;
                        mode = 5;
                    }
                    break;
                case 5:	// after exp sign
                    if (!d) rs = true;
                    else if (ec < expFigs) {
                        // Leading zeros in the exponent are not counted either. With ExpFigs 2,
                        // "1e-053" accepts 0, 5 and 3, and one more digit is rejected.
                        if (c > '0' || ec > 0) ec++;
                    }
                    else rs = true;
                    break;
                }

                // The whole edit is undone rather than just the bad character, and the caret goes
                // to the index of the rejected character.
                if (rs) {
                    textChange = false;
                    this.Text = last;
                    textChange = true;
                    this.Select(i, 0);
                    break;
                }
            }

            // Text that passed screening but cannot be parsed yet, such as "-" or an empty box,
            // leaves code 1 and keeps the old val.
            iostat = 1;
            double dval;
            if (double.TryParse(this.Text, System.Globalization.NumberStyles.Any, null, out dval)) {
                iostat = 0;
                if (mm) {
                    if (dval < (Double)minimum) {
                        // The text snaps to minimum only when more typing cannot bring the value
                        // back into range. That needs a complete exponent and a minimum of zero or
                        // less, since adding digits to a negative number only moves it further
                        // down. For example, with minimum -10, typing "-15" becomes "-10". With
                        // minimum 5, "1" is left alone with code 2, because "12" would be in
                        // range.
                        if (expFigs==ec && minimum <= new decimal(0)) {
                            textChange = false;
                            this.Text = minimum.ToString();
                            textChange = true;
                            // The caret is placed at the length of the text as typed, not the
                            // length of the replacement.
                            this.Select(nt.Length, 0);
                            val = (Double)minimum;
                        } else iostat = 2;
                    } else if (dval > (Double)maximum) {
                        if (expFigs==ec && maximum >= new decimal(0)) {
                            textChange = false;
                            this.Text = maximum.ToString();
                            textChange = true;
                            this.Select(nt.Length, 0);
                            val = (Double)maximum;
                        } else iostat = 3;
                    } else val = dval;
                } else {
                    val = dval;
                }
            }

            // Whatever text is shown now, whether accepted, restored or snapped, becomes the
            // fallback for the next keystroke.
            last = this.Text;
            Link();
        }

        private unsafe void Link()
        {
            if ((IntPtr)pValue != IntPtr.Zero) {
                *pValue = val;
                Dlg.RefreshDouble(pValue);
            }
        }

        /// <summary>
        /// Runs when focus leaves. e.Cancel is never set, so focus is not held even when the input
        /// is bad.
        /// </summary>
        private void ControlValidating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            double dval;
            string warningMsg = "";
            string errorMsg = "";
            string replaceMsg = "";
            if (double.TryParse(this.Text, System.Globalization.NumberStyles.Any, null, out dval))
            {
                iostat = 0;
                if (maximum > minimum)
                {
                    if (dval < (Double)minimum)
                    {
                        warningMsg = "Out of range value " + this.Text + " has been replaced by minimum.";
                        errorMsg = "Value is less than minimum.";
                        replaceMsg = minimum.ToString();
                        dval = (Double)minimum;
                        iostat = 2;
                    }
                    else if (dval > (Double)maximum)
                    {
                        warningMsg = "Out of range value " + this.Text + " has been replaced by maximum.";
                        errorMsg = "Value is greater than maximum";
                        replaceMsg = maximum.ToString();
                        dval = (Double)maximum;
                        iostat = 3;
                    }
                }
                // With AutoCorrect on, the clamped value is stored at once. With it off, an
                // out-of-range value leaves val as it was.
                if (iostat == 0 || autoCorrect)
                {
                    val = dval;
                    Link();
                }
            }
            else
            {
                iostat = 1;
                warningMsg = "Invalid value " + this.Text + " has been replaced by previous value.";
                errorMsg = "Invalid value";
                // Unparseable text falls back to the stored val.
                replaceMsg = val.ToString();
            }
            if (iostat != 0)
            {
                if (autoCorrect)
                {
                    iostat = 0;	// in this case, the value HAS been corrected, so (input was) okay!
                    // This assignment goes through ControlTextChanged, because textChange is still
                    // true, so the replacement text is screened and parsed too.
                    this.Text = replaceMsg;
                    this.Select(this.Text.Length, 0);
                    warningProvider.SetError(this, warningMsg);
                }
                else
                {
                    errorProvider.SetError(this, errorMsg);
                }
            }
        }

        private void ControlEnter(object sender, System.EventArgs e)
        {
            // An empty message clears the icon that the current AutoCorrect mode may have set.
            if (autoCorrect) warningProvider.SetError(this, "");
            else errorProvider.SetError(this, "");
        }

        /// <summary>
        /// VCW internal
        /// </summary>
        public override void UpButton()
        {
            if (increment != new decimal(0))
            {
                // Adds one step, caps the result at Maximum, then rounds down onto the grid
                // minimum + k * increment. For example, with minimum 0, increment 3 and val 9: 12
                // is capped to 10, and 10 / 3 truncates to 3, giving 9. With minimum 0, increment
                // 0.5 and val 1.3: 1.8 / 0.5 = 3.6 truncates to 3, giving 1.5.
                decimal res = (decimal)val + increment;
                if (res > maximum) res = maximum;
                res = minimum + decimal.Truncate((res - minimum) / increment) * increment;
                // The result is written without screening. Setting last makes it the fallback for
                // the next rejected keystroke.
                textChange = false;
                this.Text = res.ToString();
                textChange = true;
                val = (double)res;
                last = this.Text;
                Link();
            }
        }

        /// <summary>
        /// VCW internal
        /// </summary>
        public override void DownButton()
        {
            if (increment != new decimal(0))
            {
                decimal res = (decimal)val - increment;
                if (res < minimum) res = minimum;
                // The added decimal is 1 × 10^-16. It lets a quotient that lands a hair below a
                // whole number still truncate to that number. For example, with minimum 0,
                // increment 0.5 and val 2.0: 1.5 / 0.5 = 3, giving 1.5.
                res = minimum + decimal.Truncate((res - minimum) / increment + new decimal(1,0,0,false,16)) * increment;
                textChange = false;
                this.Text = res.ToString();
                textChange = true;
                val = (double)res;
                last = this.Text;
                Link();
            }
        }

        private bool persists = false;
        /// <summary>
        /// Set this to true if you need its value in the Registry to persist between different executions of your program.
        /// </summary>
        [Description("Set to true to save and load dynamic data using the Registry.")]
        [DefaultValue(false)]
        [Category("Data")]
        public bool Persists
        {
            get
            {
                return persists;
            }
            set
            {
                persists = value;
            }
        }

        /// <summary>
        /// Exchanges the displayed text with Dlg under this control's Name. Loading replaces Text,
        /// which is then screened and parsed like typed input. Saving hands over the current text
        /// unchanged.
        /// </summary>
        internal void RegistryTransfer(bool load)
        {
            if (!persists) return;	// not marked to persist, so no must persist!

            string tmp = this.Text;
            if (load) {
                Dlg.RegistryItemTransfer(this.Name, ref tmp, load);
                this.Text = tmp;
            }
            else
                Dlg.RegistryItemTransfer(this.Name, ref tmp, load);
        }
    }
}
