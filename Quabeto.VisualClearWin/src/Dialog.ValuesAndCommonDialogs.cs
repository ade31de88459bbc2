/*
 * Maps dialog controls and components, looked up by name, onto plain integer, double, boolean and
 * raw-pointer values, so that code working through pointers can set, read, link and display them.
 * Most setters and getters call GetControl or GetObject and then branch on the exact runtime type
 * name, throwing for any type that is not listed. Setters called before the form is loaded also
 * append an iaData record to iaList, and the change is still applied right away. The shared
 * callingFunction field carries the outer method's name into nested dialog calls so that their
 * error messages name it. The file ends with the Show/ShowDialog sequence, the printing, font and
 * colour common dialogs, and helpers that pack and unpack ARGB integers.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Printing;

namespace Quabeto.VisualClearWin {
    public partial class Dialog {

        //**************************
        //* Miscellaneous routines *
        //**************************
        public static unsafe void RefreshText(ref Dialog dlg, byte* pVal)
        {
            // The string is built from the first control whose pointer matches and then reused for
            // every later match, so all controls sharing pVal show the same text even if their
            // Length values differ.
            string str = null;  // So it is only set once.
            // Set by any Text_Box, Combo_Box or RichText_Box whose pointer equals pVal, or by a
            // Property_Grid whose Refresh returns true; if it is still false after the loop, the
            // method throws.
            bool found = false;

            //****************************************
            //* Go through the Auto linked c_strings *
            //****************************************
            foreach (Control ctrl in dlg.cList) {  

                //***********************
                //* Compare c_str ptrs. *
                //***********************
                switch (ctrl.GetType().Name) {

                // The switch compares the exact runtime class name, so a subclass of one of these
                // types matches no case and is skipped without error.
                case "Text_Box":
                    Text_Box tb = (Text_Box)ctrl;
                    if (tb.pValue == pVal) {
                        // Builds the managed string from the raw bytes, using this control's
                        // Length as the byte count, and only when no earlier match has already
                        // built it.
                        if(str == null) str = CopyString(tb.pValue, tb.Length);
                        // Assigning only when the text differs avoids setting Text to the same
                        // value again.
                        if(tb.Text != str) tb.Text = str;
                        found = true;
                    }
                    break;

                case "Combo_Box":
                    Combo_Box cb = (Combo_Box)ctrl;
                    if(cb.pText == pVal) {
                        // Combo_Box exposes its buffer as pText rather than pValue, but it goes
                        // through the same build-once, compare-then-assign steps as the other text
                        // controls.
                        if(str == null) str = CopyString(cb.pText, cb.Length);
                        if(cb.Text != str) cb.Text = str;
                        found = true;
                    }
                    break;

                case "RichText_Box":
                    RichText_Box rtb = (RichText_Box)ctrl;
                    if(rtb.pValue == pVal) {
                        if(str == null) str = CopyString(rtb.pValue, rtb.Length);
                        if(rtb.Text != str) rtb.Text = str;
                        found = true;
                    }
                    break;

                case "Property_Grid":
                    Property_Grid pg = (Property_Grid)ctrl;
                    // Grids are in cList only after GetGrid has added them, so a grid that was
                    // never linked through LinkGrid* is never asked here; the pointer reaches
                    // Refresh cast to uint.
                    if (pg.Refresh((uint)pVal, null)) found = true;
                    break;
                }
            }
            //*************************
            //* Must find a c_str ptr *
            //*************************
            if(!found) throw new Exception("RefreshText could not find a control that uses this character string.");
        }

        //************
        //* Integers *
        //************
        public void SetInteger(string name, int val) {
            // The iaData record stores the method name, control name and value before the form is
            // loaded; the control is still updated below in every case.
            if(!isLoaded) iaList.Add(new iaData("SetInteger", name, val));

            Control ctrl = GetControl(name);
            switch(ctrl.GetType().Name) {

            // Each case casts to the exact class named in the label; a type that is not listed
            // reaches default and throws.
            case "Int32_Box":
                ((Int32_Box)ctrl).Value = val;
                break;

            // Any nonzero value checks the box, so SetInteger(name, 5) followed by
            // GetInteger(name) returns 1, not 5.
            case "Check_Box":
                ((Check_Box)ctrl).Checked = val == 0 ? false : true;
                break;

            case "Radio_Button":
                ((Radio_Button)ctrl).Checked = val == 0 ? false : true;
                break;

            case "Track_Bar":
                ((Track_Bar)ctrl).Val = val;
                break;

            case "TrackBar":
                ((System.Windows.Forms.TrackBar)ctrl).Value = val;
                break;

            case "Tab_Control":
                ((Tab_Control)ctrl).Val = val;
                break;

            case "TabControl":
                ((System.Windows.Forms.TabControl)ctrl).SelectedIndex = val;
                break;

            // Single selection is required because one integer can describe only one selected row;
            // multi-select lists go through SetIntegerArray.
            case "List_Box": {
                List_Box listBox = (List_Box)ctrl;
                if(listBox.SelectionMode != SelectionMode.One) throw new Exception("SetInteger "+ name+" must use SelectionMode One.");
                listBox.SelectedIndex = val;
                break;
            }
            case "ListBox": {
                System.Windows.Forms.ListBox listBox = (System.Windows.Forms.ListBox)ctrl;
                if(listBox.SelectionMode != SelectionMode.One) throw new Exception("SetInteger " + name + " must use SelectionMode One.");
                listBox.SelectedIndex = val;
                break;
            }
            case "Combo_Box":
                ((Combo_Box)ctrl).SelectedIndex = val;
                break;

            case "ComboBox":
                ((System.Windows.Forms.ComboBox)ctrl).SelectedIndex = val;
                break;

            // Only a single-select List_View accepts one integer; with MultiSelect on,
            // SetIntegerArray must be used.
            case "List_View": {
                List_View lview = (List_View)ctrl;
                if(lview.MultiSelect) throw new Exception("SetInteger " + name + " must have MultiSelect set to false.");
                lview.Val = val;
                break;
            }
            case "Tree_View":
                ((Tree_View)ctrl).Val = val;
                break;

            // The value is clamped to the bar's own range before it is assigned: with Minimum 0
            // and Maximum 100, 150 becomes 100 and -3 becomes 0. No other case here clamps.
            case "ProgressBar": {
                System.Windows.Forms.ProgressBar pg = (System.Windows.Forms.ProgressBar)ctrl;
                if(val > pg.Maximum) val = pg.Maximum;
                else if(val < pg.Minimum) val = pg.Minimum;
                pg.Value = val;
                break;
            }
            // Decimal_UpDown takes the int through the implicit int-to-decimal conversion, so 7 is
            // stored as 7m.
            case "Decimal_UpDown":
                ((Decimal_UpDown)ctrl).Value = val;
                break;

            case "NumericUpDown":
                ((System.Windows.Forms.NumericUpDown)ctrl).Value = val;
                break;

            case "Color_Picker":
                ((Color_Picker)ctrl).Value = val;
                break;

            // The message is built by direct concatenation, so there is no space between the name
            // and the rest of the text.
            default:
                throw new Exception(name+"is not an integer control.");
            }
        }
        //**************
        //* Integer or double
        //**************
        public void SetRange(string name, int min, int max){
            // Called with int arguments, overload resolution picks this overload, so
            // SetRange(name, 0, 10) on a Double_Box reaches default and throws; passing 0.0 and
            // 10.0 selects the double overload.
            Control ctrl = GetControl(name);
            switch(ctrl.GetType().Name) {
            // In every case Maximum is assigned first and Minimum second.
            case "Int32_Box": {
                Int32_Box ctl = (Int32_Box)ctrl;
                ctl.Maximum = max;
                ctl.Minimum = min;
                break;
            }
            case "Track_Bar": {
                Track_Bar ctl = (Track_Bar)ctrl;
                ctl.Maximum = max;
                ctl.Minimum = min;
                break;
            }
            case "TrackBar": {
                System.Windows.Forms.TrackBar ctl = (System.Windows.Forms.TrackBar)ctrl;
                ctl.Maximum = max;
                ctl.Minimum = min;
                break;
            }
            case "ProgressBar": {
                System.Windows.Forms.ProgressBar ctl = (System.Windows.Forms.ProgressBar)ctrl;
                ctl.Maximum = max;
                ctl.Minimum = min;
                break;
            }
            case "Decimal_UpDown": {
                Decimal_UpDown ctl = (Decimal_UpDown)ctrl;
                ctl.Maximum = max;
                ctl.Minimum = min;
                break;
            }
            case "NumericUpDown": {
                System.Windows.Forms.NumericUpDown ctl = (System.Windows.Forms.NumericUpDown)ctrl;
                ctl.Maximum = max;
                ctl.Minimum = min;
                break;
            }
            default:
                throw new Exception(name+"is not an max/min control.");
            }
        }
        //********************
        //* Integer Arrays
        //********************
        public unsafe void SetIntegerArray(string name, int* pVal) {
            // The int* is stored in the pre-load record and is also passed straight to the
            // control's SetArray below, so the memory it points to must be valid at this call.
            if(!isLoaded) iaList.Add(new iaData("SetIntegerArray",name, pVal));

            Control ctrl = GetControl(name);
            switch(ctrl.GetType().Name) {
            // A List_Box must be in MultiSimple or MultiExtended mode; a single-select List_Box is
            // set through SetInteger instead.
            case "List_Box": {
                List_Box listBox = (List_Box)ctrl;
                if(listBox.SelectionMode != SelectionMode.MultiSimple && listBox.SelectionMode != SelectionMode.MultiExtended)
                    throw new Exception("SetIntegerArray "+name+" must use a multiple SelectionMode.");
                listBox.SetArray(pVal);
                break;
            }

            // CheckedList_Box has no selection-mode check here, so the array is passed on whatever
            // its mode.
            case "CheckedList_Box": {
                CheckedList_Box ctl = (CheckedList_Box)ctrl;
                ctl.SetArray(pVal);
                break;
            }
            // This check is the reverse of SetInteger's: a List_View must have MultiSelect on to
            // take an array.
            case "List_View": {
                List_View lview = (List_View)ctrl;
                if(!lview.MultiSelect) throw new Exception("SetIntegerArray "+name+" must have MultiSelect set to true.");
                lview.SetArray(pVal);
                break;
            }
            default:
                throw new Exception(name+"is not an integer array control.");
            }
        }
        //*********
        //* Doubles
        //*********
        public void SetDouble(string name, double val) {
            // The double is recorded for the pre-load list, the same way SetInteger records its
            // int.
            if(!isLoaded) iaList.Add(new iaData("SetDouble", name, val));
            Control ctrl = GetControl(name);
            switch(ctrl.GetType().Name) {
            case "Double_Box":
                ((Double_Box)ctrl).Value = val;
                break;

            case "Double_UpDown":
                ((Double_UpDown)ctrl).Value = val;
                break;

            // The explicit double-to-decimal cast throws OverflowException for NaN, infinities or
            // magnitudes outside the decimal range.
            case "Decimal_UpDown":
                ((Decimal_UpDown)ctrl).Value = (decimal)val;
                break;

            default:
                throw new Exception(name+"is not a double control.");
            }
        }
        /// <summary>
        /// This overload is chosen only when min or max is a double; Int32_Box, Track_Bar and the
        /// other integer controls are not handled here.
        /// </summary>
        public void SetRange(string name, double min, double max){
            Control ctrl = GetControl(name);
            switch(ctrl.GetType().Name) {
            case "Double_Box": {
                Double_Box ctl = (Double_Box)ctrl;
                ctl.Maximum = max;
                ctl.Minimum = min;
                break;
            }
            // Both decimal-backed controls cast each bound with (decimal), so a bound that decimal
            // cannot represent throws before Maximum is assigned.
            case "Decimal_UpDown": {
                Decimal_UpDown ctl = (Decimal_UpDown)ctrl;
                ctl.Maximum = (decimal)max;
                ctl.Minimum = (decimal)min;
                break;
            }
            case "Double_UpDown": {
                Double_UpDown ctl = (Double_UpDown)ctrl;
                ctl.Maximum = (decimal)max;
                ctl.Minimum = (decimal)min;
                break;
            }
            default:
                throw new Exception(name+"is not an max/min control.");
            }
        }
        //*************
        //* CheckBoxes
        //*************
        public void SetChecked(string name, bool val) {
            // GetObject returns both the object and its type name, so non-Control items such as
            // MenuItem can be looked up by name next to ordinary controls.
            if(!isLoaded) iaList.Add(new iaData("SetChecked", name, val));
            string type;
            object obj;
            // The string passed in ("SetChecked") is handed to GetObject together with the name.
            GetObject(name, "SetChecked", out type, out obj);
            switch(type) {
            case "MenuItem": {
                MenuItem mi = (MenuItem)obj;
                mi.Checked = val;
                break;
            }
            case "Check_Box":
                Check_Box cb = (Check_Box)obj;
                cb.Checked = val;
                break;

            case "Radio_Button":
                Radio_Button rb = (Radio_Button)obj;
                rb.Checked = val;
                break;

            case "CheckBox":
                System.Windows.Forms.CheckBox scb = (System.Windows.Forms.CheckBox)obj;
                scb.Checked = val;
                break;

            case "RadioButton":
                System.Windows.Forms.RadioButton srb = (System.Windows.Forms.RadioButton)obj;
                srb.Checked = val;
                break;

            default:
                throw new Exception("The class "+type+" is not supported in SetChecked.");
            }
        }
        //********************
        //* Enabled / Pushed *
        //********************
        public void SetEnabled(string name, bool val) {
            // Unlike SetChecked, the default case does not throw for unlisted types: it casts the
            // object to Control, and that cast throws InvalidCastException for anything that does
            // not derive from Control.
            if(!isLoaded) iaList.Add(new iaData("SetEnabled", name, val));
            string type;
            object obj;
            GetObject(name, "SetEnabled", out type, out obj);
            switch(type) {
            case "MenuItem": {
                MenuItem mi = (MenuItem)obj;
                mi.Enabled = val;
                break;
            }
            case "ToolBarButton":
                ToolBarButton tb = (ToolBarButton)obj;
                tb.Enabled = val;
                break;

            // A Timer is enabled through its Enabled property here, without changing its Interval;
            // SetTimer sets both.
            case "Timer":
                System.Windows.Forms.Timer timer = (System.Windows.Forms.Timer)obj;
                timer.Enabled = val;
                break;

            default:
                Control ctrl = (Control)obj;
                ctrl.Enabled = val;
                break;
            }
        }
        //*************
        //* Tool Bars *
        //*************
        public void SetPushed(string name, bool val) {
            // Only ToolBarButton has a pushed state; every other type throws.
            if(!isLoaded) iaList.Add(new iaData("SetPushed", name, val));
            string type;
            object obj;
            GetObject(name, "SetPushed", out type, out obj);
            switch(type) {
            case "ToolBarButton":
                ToolBarButton tb = (ToolBarButton)obj;
                tb.Pushed = val;
                break;

            default:
                throw new Exception("The class "+type+" is not supported in SetPushed.");
            }
        }
        /// <summary>
        /// This overload is not recorded in iaList, and the pushed state is taken from IsTextState
        /// for the named edit box and attribute rather than from a passed bool.
        /// </summary>
        public void SetPushed(string name, string editboxName, string attribute) {
            string type;
            object obj;
            GetObject(name, "SetPushed", out type, out obj);
            switch(type) {
            case "ToolBarButton":
                ToolBarButton tb = (ToolBarButton)obj;
                // callingFunction is set immediately before IsTextState is called and is not
                // cleared in this method.
                callingFunction = "SetPushed";
                tb.Pushed = IsTextState(editboxName, attribute);
                break;

            default:
                throw new Exception("The class "+type+" is not supported in SetPushed.");
            }
        }
        /// <summary>
        /// Like SetPushed, it throws for any type other than ToolBarButton.
        /// </summary>
        public bool IsPushed(string name) {
            string type;
            object obj;
            GetObject(name, "IsPushed", out type, out obj);
            switch(type) {
            case "ToolBarButton":
                ToolBarButton tb = (ToolBarButton)obj;
                return tb.Pushed;

            default:
                throw new Exception("The class "+type+" is not supported in IsPushed.");
            }
        }
        //********************
        //* Timers *
        //********************
        public void SetTimer(string name, int val) {
            // The name is resolved through GetObject, so the timer can be a component rather than
            // a control.
            string type;
            object obj;
            GetObject(name, "SetTimer", out type, out obj);
            switch(type) {
            case "Timer": {
                System.Windows.Forms.Timer timer = (System.Windows.Forms.Timer)obj;
                // An interval of zero is used as the signal to stop the timer, and any other value
                // starts it. Interval cannot be zero, so it is only set for a running timer.
                if(val != 0) timer.Interval = val;
                // A negative val takes the Interval branch above, and Timer.Interval rejects
                // values below 1 with ArgumentOutOfRangeException before Enabled is changed.
                if(val == 0) timer.Enabled = false;
                else timer.Enabled = true;
                break;
            }
            default:
                throw new Exception("SetTimer cannot find "+name+".");
            }
        }
        #region GET       
        //************
        //* Integers *
        //************
        public int GetInteger(string name) {
            // Reading mirrors SetInteger case by case, so each supported control returns the same
            // kind of number it accepts.
            Control ctrl = GetControl(name);
            int val;
            switch(ctrl.GetType().Name) {
            case "Int32_Box":
                val = ((Int32_Box)ctrl).Value;
                break;

            // A checked box reads back as 1 and an unchecked one as 0, whatever nonzero value was
            // used to set it.
            case "Check_Box":
                val = ((Check_Box)ctrl).Checked ? 1 : 0;
                break;

            case "Radio_Button":
                val = ((Radio_Button)ctrl).Checked ? 1 : 0;
                break;

            case "Track_Bar":
                val = ((Track_Bar)ctrl).Value;
                break;

            case "TrackBar":
                val = ((System.Windows.Forms.TrackBar)ctrl).Value;
                break;

            case "Tab_Control":
                val = ((Tab_Control)ctrl).SelectedIndex;
                break;

            case "TabControl":
                val = ((System.Windows.Forms.TabControl)ctrl).SelectedIndex;
                break;

            // The single-selection rule from SetInteger also applies to reads; SelectedIndex is -1
            // when nothing is selected.
            case "List_Box": {
                List_Box listBox = (List_Box)ctrl;
                if(listBox.SelectionMode != SelectionMode.One) throw new Exception("SetInteger "+ name+" must use SelectionMode One.");
                val = listBox.SelectedIndex;
                break;
            }
            case "ListBox": {
                System.Windows.Forms.ListBox listBox = (System.Windows.Forms.ListBox)ctrl;
                if(listBox.SelectionMode != SelectionMode.One) throw new Exception("SetInteger " + name + " must use SelectionMode One.");
                val = listBox.SelectedIndex;
                break;
            }
            case "Combo_Box":
                val = ((Combo_Box)ctrl).SelectedIndex;
                break;

            case "ComboBox":
                val = ((System.Windows.Forms.ComboBox)ctrl).SelectedIndex;
                break;

            case "List_View": {
                List_View lview = (List_View)ctrl;
                if(lview.MultiSelect) throw new Exception("SetInteger " + name + " must have MultiSelect set to false.");
                val = lview.Val;
                break;
            }
            case "Tree_View":
                val = ((Tree_View)ctrl).Val;
                break;

            case "ProgressBar":
                val = ((System.Windows.Forms.ProgressBar)ctrl).Value;
                break;

            // The explicit decimal-to-int cast truncates toward zero, so 3.7 reads as 3 and -3.7
            // as -3; values outside the int range throw OverflowException.
            case "Decimal_UpDown":
                val = (int)(((Decimal_UpDown)ctrl).Value);
                break;

            case "NumericUpDown":
                val = (int)(((System.Windows.Forms.NumericUpDown)ctrl).Value);
                break;

            case "Color_Picker":
                val = ((Color_Picker)ctrl).Value;
                break;

            default:
                throw new Exception(name+"is not an integer control.");
            }
            return val;
        }
       
        //********************
        //* Integer Arrays
        //********************
        public unsafe void GetIntegerArray(string name, int* pVal) {
            // The control's GetArray fills the memory at pVal; the caller must supply a buffer
            // that GetArray can write into.
            Control ctrl = GetControl(name);
            switch(ctrl.GetType().Name) {
            case "List_Box": {
                List_Box listBox = (List_Box)ctrl;
                if(listBox.SelectionMode != SelectionMode.MultiSimple && listBox.SelectionMode != SelectionMode.MultiExtended)
                    throw new Exception("GetIntegerArray List_Box must use a multiple SelectionMode.");
                listBox.GetArray(pVal);
                break;
            }

            case "CheckedList_Box": {
                CheckedList_Box ctl = (CheckedList_Box)ctrl;
                ctl.GetArray(pVal);
                break;
            }
            case "List_View": {
                List_View lview = (List_View)ctrl;
                if(!lview.MultiSelect) throw new Exception("GetIntegerArray List_View must have MultiSelect set to true.");
                lview.GetArray(pVal);
                break;
            }
            default:
                throw new Exception(name+"is not an integer array control.");
            }
        }
        //*********
        //* Doubles
        //*********
       
        public double GetDouble(string name) {
            // Only the three floating-point controls are accepted; integer controls such as
            // Int32_Box reach default and throw.
            Control ctrl = GetControl(name);
            double val;
            switch(ctrl.GetType().Name) {
            case "Double_Box":
                val = ((Double_Box)ctrl).Value;
                break;

            case "Double_UpDown":
                val = ((Double_UpDown)ctrl).Value;
                break;

            case "Decimal_UpDown":
                // Converting decimal to double can lose digits beyond double's precision, so a
                // value set through SetDouble may not read back bit-for-bit.
                val = (double)((Decimal_UpDown)ctrl).Value;  
                break;

            default:
                throw new Exception(name+"is not a double control.");
            }
            return val;
        }
        //*************
        //* CheckBoxes
        //*************
        public bool IsChecked(string name) {
            // IsChecked accepts the same five type names as SetChecked and throws for any other.
            bool state;
            string type;
            object obj;
            GetObject(name, "IsChecked", out type, out obj);
            switch(type) {
            case "MenuItem": {
                MenuItem mi = (MenuItem)obj;
                state = mi.Checked;
                break;
            }
            case "Check_Box":
                Check_Box cb = (Check_Box)obj;
                state = cb.Checked;
                break;

            case "Radio_Button":
                Radio_Button rb = (Radio_Button)obj;
                state = rb.Checked;
                break;

            case "CheckBox":
                System.Windows.Forms.CheckBox scb = (System.Windows.Forms.CheckBox)obj;
                state = scb.Checked;
                break;

            case "RadioButton":
                System.Windows.Forms.RadioButton srb = (System.Windows.Forms.RadioButton)obj;
                state = srb.Checked;
                break;

            default:
                throw new Exception("The class " + type + " is not supported in IsChecked.");
            }
            return state;
        }
       
        //********************
        //* Enabled / Pushed *
        //********************
        public bool IsEnabled(string name) {
            // As in SetEnabled, the default case casts to Control, so any control type reports its
            // Enabled flag and non-Control objects throw InvalidCastException.
            bool state;
            string type;
            object obj;
            GetObject(name, "IsEnabled", out type, out obj);
            switch(type) {
            case "MenuItem": {
                MenuItem mi = (MenuItem)obj;
                state = mi.Enabled;
                break;
            }
            case "ToolBarButton":
                ToolBarButton tb = (ToolBarButton)obj;
                state = tb.Enabled;
                break;

            case "Timer":
                System.Windows.Forms.Timer timer = (System.Windows.Forms.Timer)obj;
                state = timer.Enabled;
                break;

            default:
                Control ctrl = (Control)obj;
                state = ctrl.Enabled;
                break;
            }
            return state;
        }
       
        #endregion
        //******************
        //* Show functions *
        //******************
        public void ShowItem(string name, bool visible) {
            // MenuItem is handled through its Visible property because it is not a Control; every
            // other object is cast to Control and uses Hide or Show.
            string type;
            object obj;
            GetObject(name, "ShowItem", out type, out obj);
            switch(type) {
            case "MenuItem": {
                MenuItem mi = (MenuItem)obj;
                mi.Visible = visible;
                break;
            }
            default:
                Control ctrl = (Control)obj;
                if(!visible) ctrl.Hide();
                else ctrl.Show();
                break;
            }
        }
        //**************
        //* Link grids *
        //**************
        private Property_Grid GetGrid(string name) {
            // GetControl resolves the name; the exact type name then has to be Property_Grid.
            Control ctrl = GetControl(name);

            if (ctrl.GetType().Name != "Property_Grid") throw new Exception(name + " is not a Property_Grid.");
            // Registering the grid in cList is what lets RefreshText later reach it; the Contains
            // test keeps it from being added twice when several keys are linked to the same grid.
            if (!cList.Contains(ctrl)) cList.Add(ctrl);
            return (Property_Grid)ctrl;
        }
        //****************
        //* Link Integer *
        //****************
        public unsafe void LinkGridInteger(string name, string key, int* pVal) {
            // The current value is read through the pointer once, turned into text for the grid's
            // first display, and the pointer itself is passed as a uint.
            int val = *pVal;
            Property_Grid grid = GetGrid(name);
            grid.Link(this, key, DataType.typeInteger, (uint)pVal, val.ToString(), 0);
        }
        //*************
        //* Link Double *
        //*************
        public unsafe void LinkGridDouble(string name, string key, double* pVal) {
            // double.ToString() uses the current culture, so 1.5 can appear as "1,5" in the grid
            // under cultures with a comma decimal separator.
            double val = *pVal;
            Property_Grid grid = GetGrid(name);
            grid.Link(this, key, DataType.typeDouble, (uint)pVal, val.ToString(), 0);
        }
        //*************
        //* Link Text *
        //*************
        public unsafe static void LinkGridText(ref Dialog dlg, byte* pName, byte* pKey, byte* pVal, int valLen) {
            // Static, taking the dialog by ref, because every string arrives as raw bytes: the
            // name and key go through single-argument CopyString, and the value goes through
            // CopyString with valLen, which is also passed on to Link as the buffer length.
            Property_Grid grid = dlg.GetGrid(CopyString(pName));
            grid.Link(dlg, CopyString(pKey), DataType.typeText, (uint)pVal, CopyString(pVal, valLen), valLen);
        }
        //***************
        //* Link Boolean *
        //***************
        public unsafe void LinkGridBoolean(string name, string key, int* pVal) {
            // Any nonzero int shows as "True" and zero as "False"; the last argument is 0, as for
            // the other numeric links.
            Property_Grid grid = GetGrid(name);
            grid.Link(this, key, DataType.typeBoolean, (uint)pVal, *pVal == 0 ? "False" : "True", 0);
        }

        //***************
        //* Link Color *
        //***************
        public unsafe void LinkGridColour(string name, string key, int* pVal) {
            // The colour is linked as its plain int value in decimal text, not as a Color, so it
            // uses the ARGB packing that ARGB() below builds.
            int val = *pVal;
            Property_Grid grid = GetGrid(name);
            grid.Link(this, key, DataType.typeColor, (uint)pVal, val.ToString(), 0);
        }
        //*************
        //* Link Font *
        //*************
        public unsafe static void LinkGridFont(ref Dialog dlg, byte* pName, byte* pKey, byte* pVal, int valLen) {
            // Same byte-pointer handling as LinkGridText, with typeFont as the data type.
            Property_Grid grid = dlg.GetGrid(CopyString(pName));
            grid.Link(dlg, CopyString(pKey), DataType.typeFont, (uint)pVal, CopyString(pVal, valLen), valLen);
        }
        //*******************
        //* Drawing_Panel *
        //*******************
        public Drawing GetDrawing(string name) {
            // Returns the panel's current Drawing object without changing it; compare
            // ResetDrawing.
            Control ctrl = GetControl(name);

            if (ctrl.GetType().Name != "Drawing_Panel") throw new Exception(name + " is not a drawing panel.");
            Drawing_Panel drawArea = (Drawing_Panel)ctrl;
            
            return drawArea.Drawing;
        }
        /// <summary>
        /// ResetDrawing is called first and Drawing is read afterwards, so the caller receives the
        /// object that exists after the reset.
        /// </summary>
        public Drawing ResetDrawing(string name) {
            Control ctrl = GetControl(name);

            if (ctrl.GetType().Name != "Drawing_Panel") throw new Exception(name + " is not a drawing panel.");
            Drawing_Panel drawArea = (Drawing_Panel)ctrl;

            drawArea.ResetDrawing();
            return drawArea.Drawing;
        }
        //****************
        //* Show Dialog. *
        //****************
        public void DisplayDialog() {  // Avoid "show" confusion in Fortran code
            // The int result of ShowDialog is discarded here.
            ShowDialog();
        }
        /// <summary>
        /// The three preparation calls must run before form.ShowDialog, because the form is modal
        /// and this call does not return until it is closed.
        /// </summary>
        public int ShowDialog() {
            
            CheckMenus(true);
            AddPivots();
            FormLoad();  // Loads list/combo items etc, before the form is shown.
            form.ShowDialog();
            
            // After the form has been closed(and hence disposed) dialog information is lost.
            Dispose();
            // dlgResult is read after Dispose, so it is the value this method returns to the
            // caller.
            return dlgResult;
        }
        /// <summary>
        /// Modeless path: it runs the same preparation as ShowDialog but returns at once and does
        /// not dispose.
        /// </summary>
        public void Show(){  // Use local object name.
            CheckMenus(true);
            AddPivots();
            FormLoad();  // Loads list/combo items etc, before the form is shown.
            // A dialog hosted as a tab MDI child is added as a page to the parent's tab control
            // instead of being shown as its own window.
            if(isTabMdiChild) tabMdiParent.tabMdiControl.AddPage(TabPageToAdd);
            else form.Show();  //  No Dispose
        }
        /// <summary>
        /// Because obj is an out parameter, this clears the caller's variable itself; other
        /// references to the same object are not affected.
        /// </summary>
        public static void Nullify(out object obj) {
            obj = null;  // For situations where controls aren't needed any more.
        }
        /// <summary>
        /// Compares the reference with null, so a caller can test a variable cleared by Nullify.
        /// </summary>
        public static bool IsNull(object obj) {
            return obj == null;
        }
        public void BringToFront() {
            form.BringToFront();
        }
        /// <summary>
        /// Form.Close raises the form's closing events; for a form shown through ShowDialog, this
        /// ends the modal loop so ShowDialog continues with Dispose.
        /// </summary>
        public void CloseDialog() {
            form.Close();
        }
        //******************************
        //* Printing and Printer Setup *
        //******************************
        public void OnPrintPage(string document, int fptr) {
            //*********************************************
            //* PrintDocument for Printing from a Dialog. *
            //*********************************************
            string type;
            object obj;
            // The object found must be a PrintDocument; any other type or name throws.
            GetObject(document, "OnPrintPage", out type, out obj);
            if (type != "PrintDocument") throw new Exception("OnPrintPage could not find " + document + ".");
            PrintDocument doc = (PrintDocument)obj;
            // fptr is wrapped in a FunctionPointer tagged "OnPrintPage", and the wrapper's
            // PrintPage method becomes the event handler.
            FunctionPointer fp = new FunctionPointer(this, fptr, "OnPrintPage");
            // Each call adds one more subscription, so calling this twice for the same document
            // runs the handler twice per page.
            doc.PrintPage += new PrintPageEventHandler(fp.PrintPage);
            // fpList keeps a reference to each wrapper created here.
            fpList.Add(fp);
        }
        public int ShowPrintDialog(string name) {
            // Stays None (0) only if a case throws before assigning, so a returned value of 0 is
            // never produced by a shown dialog.
            DialogResult result = DialogResult.None;
            //*******************************
            //* Printer methods and objects *
            //*******************************
            string type;
            object obj;
            GetObject(name, "ShowPrintDialog", out type, out obj);
            switch (type) {
                //***************
                //* PrintDialog *
                //***************
            case "PrintDialog":
                PrintDialog pd = (PrintDialog)obj;
                if (pd.Document == null) 
                    throw new Exception("ShowPrintDialog:You must specify a Document in the properties of a PrintDialog.");
                result = pd.ShowDialog(form);
                // Printing starts only on OK, and the page counter is reset to 0 first so the
                // PrintPage handler starts numbering from the first page.
                if (result == DialogResult.OK) {
                    FunctionPointer.CurrentPrintPage = 0;
                    pd.Document.Print();
                }
                break;
                //*********************
                //* PrintPreviewDialog
                //*********************
            case "PrintPreviewDialog":
                PrintPreviewDialog ppd = (PrintPreviewDialog)obj;
                if (ppd.Document == null) 
                    throw new Exception("ShowPrintDialog:You must specify a Document in the properties of a PrintDialog.");
                // The counter is reset before ShowDialog here, since the preview dialog can
                // request the pages itself while it is open.
                FunctionPointer.CurrentPrintPage = 0;
                result = ppd.ShowDialog(form);
                break;
                //*****************
                //* PageSetUpDialog
                //*****************
            case "PageSetupDialog":
                // Page setup only edits settings on its Document; it neither prints nor resets the
                // page counter.
                PageSetupDialog psd = (PageSetupDialog)obj;
                if (psd.Document == null) 
                    throw new Exception("ShowPrintDialog:You must specify a Document in the properties of a PrintDialog.");
                result = psd.ShowDialog(form);
                break;
            default:
                throw new Exception("ShowPrintDialog could not find "+name+".");
            }
            // The enum becomes its underlying int: None 0, OK 1, Cancel 2, Abort 3, Retry 4,
            // Ignore 5, Yes 6, No 7.
            return (int)result;
        }
        //**************
        //* Fonts      *
        //**************
        public int ShowFontDialog() {
            // The out variable named type receives the first FontDialog's name, which is then
            // passed on as the name argument.
            string type;
            object obj;
            GetFirstComponent("FontDialog", "ShowFontDialog", out type, out obj);
            return ShowFontDialog(type);
        }
        public int ShowFontDialog(string name) {
            DialogResult result = DialogResult.None;
            // A caller such as ChooseFont may already have set callingFunction, so its own name is
            // kept for the error message.
            if (callingFunction == null) callingFunction = "ShowFontDialog";
            string type;
            object obj;
            GetObject(name, callingFunction, out type, out obj);
            switch (type) {
            case "FontDialog":
                System.Windows.Forms.FontDialog fd = (System.Windows.Forms.FontDialog)obj;
                result = fd.ShowDialog(form);
                break;
            default:
                throw new Exception(callingFunction + " could not find " + name + ".");
            }
            // callingFunction is cleared only on the success path; the throw in default skips this
            // line.
            callingFunction = null;
            return (int)result;
        }
        /// <summary>
        /// The control is resolved first, and then the named FontDialog, using callingFunction as
        /// the caller name when one is already set.
        /// </summary>
        public void SetControlFont(string name, string fontDlgName) {
            Control ctrl = GetControl(name);
            if (callingFunction == null) callingFunction = "SetControlFont";
            string type;
            object obj;
            GetObject(fontDlgName, callingFunction, out type, out obj);
            switch (type) {
            case "FontDialog":
                System.Windows.Forms.FontDialog fd = (System.Windows.Forms.FontDialog)obj;
                // The font is cloned so the control does not share the dialog's Font instance.
                ctrl.Font = (Font)fd.Font.Clone();
                // The text colour is copied only when the dialog is set to show colours; otherwise
                // the control keeps its ForeColor.
                if (fd.ShowColor) ctrl.ForeColor = fd.Color;
                break;
            default:
                throw new Exception(callingFunction + " could not find " + name + ".");
            }
            callingFunction = null;
        }
        /// <summary>
        /// Same as the two-argument overload, but it uses the first FontDialog and does not touch
        /// callingFunction.
        /// </summary>
        public void SetControlFont(string name) {
            Control ctrl = GetControl(name);
            string fontDlgName;
            object fdObj;
            GetFirstComponent("FontDialog", "SetControlFont", out fontDlgName, out fdObj);
            System.Windows.Forms.FontDialog fd = (System.Windows.Forms.FontDialog)fdObj;
            ctrl.Font = (Font)fd.Font.Clone();
            if(fd.ShowColor) ctrl.ForeColor = fd.Color;
        }
        /// <summary>
        /// The font is applied only when the dialog returns OK; Cancel leaves the control
        /// unchanged.
        /// </summary>
        public void ChooseFont(string name, string fontDlgName) {
            // Set before the call so that an error inside ShowFontDialog is reported as coming
            // from ChooseFont.
            callingFunction = "ChooseFont";
            if (ShowFontDialog(fontDlgName) == (int)DialogResult.OK) {
                // Set again because ShowFontDialog clears callingFunction on a successful return.
                callingFunction = "ChooseFont";
                SetControlFont(name, fontDlgName);
            }
        }
        /// <summary>
        /// The first FontDialog's name is found here and then used for both showing the dialog and
        /// copying the font.
        /// </summary>
        public void ChooseFont(string name) {
            string fontDlgName;
            object obj;
            GetFirstComponent("FontDialog", "ChooseFont", out fontDlgName, out obj);
            ChooseFont(name, fontDlgName);
        }
        /// <summary>
        /// Only the two combo types are accepted; the type check comes before the cast so any other
        /// type gets a clear message instead of an InvalidCastException.
        /// </summary>
        public void PopulateFontCombo(string name) {
            Control ctrl = GetControl(name);
            string type = ctrl.GetType().Name;

            switch(type) {
            case "ComboBox":
            case "Combo_Box":
                break;
            default:
                throw new Exception("The class "+type+" is not supported in PopulateFontCombo.");
            }
            System.Windows.Forms.ComboBox cb = (System.Windows.Forms.ComboBox)ctrl;  // Cast as its base
            System.Drawing.Text.InstalledFontCollection fColl = new System.Drawing.Text.InstalledFontCollection();  


            // Existing items are removed first, so repeated calls do not duplicate the list.
            cb.Items.Clear();

            // Families are added in the collection's order, one entry per installed family name.
            int addFamLen = fColl.Families.Length;
            for (int ifam = 0; ifam < addFamLen; ifam++)
            {
                cb.Items.Add(fColl.Families[ifam].Name);
            }
            // With no families installed the list stays empty, and setting SelectedIndex to 0 then
            // throws ArgumentOutOfRangeException.
            cb.SelectedIndex = 0;
        }
        //
        // Use SetControlFont if control already has a decent font, otherwise then this.
        // SetFontName can be a Control or FontDialog object in the dialog.
        //
        public void SetFontName(string name, string familyName) {
            // Declared outside the try so the catch block can still see whether a control was
            // found.
            Control ctrl = null;
            System.Windows.Forms.FontDialog fd = null;
            try {
                // The branch below handles a null result from this lookup, in which case the name
                // is tried as a component.
                ctrl = GetControl(name, true);
                Font temp = null;
                if (ctrl != null) {
                    // Build a new Font as it is read-only.
                    temp = ctrl.Font;
                    // The new Font keeps the old size and style and changes only the family.
                    ctrl.Font = new Font(familyName, temp.Size, temp.Style);
                } else {
                    string type;
                    object obj;
                    GetObject(name, "SetFontName", out type, out obj);
                    // A component of any other type is left unchanged, and no exception is raised
                    // for it.
                    if (type == "FontDialog") {
                        fd = (System.Windows.Forms.FontDialog)obj;
                        temp = fd.Font;
                        fd.Font = new Font(familyName, temp.Size, temp.Style);
                    }
                }
            }
            catch {
                string type;
                object obj;
                // "<NoFail>" is passed as the caller name, and obj is tested for null below, so
                // the fallback is skipped when there is no FontDialog.
                GetFirstComponent("FontDialog", "<NoFail>", out type, out obj);
                if (obj != null) {
                    // On any failure in the try block the first FontDialog is shown, and its font
                    // is copied to the control only on OK and only if a control was found.
                    if (ShowFontDialog(type) == (int)DialogResult.OK) {
                        if (ctrl != null) {
                            fd = (System.Windows.Forms.FontDialog)obj;
                            ctrl.Font = (Font)fd.Font.Clone();
                        }
                    }
                }
            }
        }
        public string GetFontName(string name) {  // Will fail if the control has no font
            Control ctrl = GetControl(name, true);
            return ctrl.Font.Name;
        }
        //
        public unsafe int ShowColourDialog(string name, int* pColor) {
            // Returns the DialogResult as an int, with the chosen colour passed back through the
            // pointer.
            DialogResult result = DialogResult.None;
            if (callingFunction == null) callingFunction = "ShowColourDialog";
            string type;
            object obj;
            GetObject(name, callingFunction, out type, out obj);
            switch (type) {
            case "ColorDialog":
                System.Windows.Forms.ColorDialog cd = (System.Windows.Forms.ColorDialog)obj;
                // The dialog opens on the caller's colour: the int is read as packed ARGB, so a
                // value built by ARGB(255, 255, 0, 0), which is -65536, opens on opaque red.
                cd.Color = Color.FromArgb(*pColor);
                result = cd.ShowDialog(form);
                // *pColor is written only on OK; on Cancel the caller's value is left as it was.
                if (result == DialogResult.OK) *pColor = cd.Color.ToArgb();
                break;
            default:
                throw new Exception(callingFunction + " could not find " + name + ".");
            }
            // callingFunction is cleared after a successful run, so a later call without a preset
            // caller name falls back to "ShowColourDialog".
            callingFunction = null;
            return (int)result;
        }
        public unsafe int ShowColourDialog(int* pColor) {
            string type;
            object obj;
            // The first ColorDialog's name comes back in the variable named type and is passed on
            // as the dialog name.
            GetFirstComponent("ColorDialog", "ShowColorDialog", out type, out obj);
            return ShowColourDialog(type, pColor);
        }
        public unsafe void ChooseColour(string name, string colorDlgName) {
            Control ctrl = GetControl(name);
            // The control's current text colour seeds the dialog, and the local's address is
            // passed so the dialog can write the chosen colour back into it.
            int color = ctrl.ForeColor.ToArgb();
            callingFunction = "ChooseColour";
            // ForeColor changes only when the dialog returns OK.
            if (ShowColourDialog(colorDlgName, &color) == (int)DialogResult.OK)
                ctrl.ForeColor = Color.FromArgb(color);
        }
        /// <summary>
        /// It uses the first ColorDialog in the dialog and otherwise behaves like the two-argument
        /// overload.
        /// </summary>
        public void ChooseColour(string name) {
            string type;
            object obj;
            GetFirstComponent("ColorDialog", "ChooseColour", out type, out obj);
            ChooseColour(name, type);
        }
        //
        // Color usage is also handled by Property_Grid
        public static int BlueValue(int color) {
            // The packing is alpha in bits 24-31, red 16-23, green 8-15 and blue 0-7, the same
            // layout as Color.ToArgb.
            return color & 0xFF;  // lowest 8 bits
        }
        public static int GreenValue(int color) {
            // The right shift keeps the sign, but the 0xFF mask removes it, so for 0xFF123456
            // (-15584170) this returns 0x34, which is 52.
            return (color >> 8) & 0xFF;
        }
        public static int RedValue(int color) {
            // For the same -15584170, shifting by 16 and masking leaves 0x12, which is 18.
            return (color >> 16) & 0xFF;
        }
        public static int ARGB(int a, int r, int g, int b) {
            // Each component is masked to 8 bits, so out-of-range inputs wrap instead of spilling
            // into the next field: 300 becomes 44 and -1 becomes 255.
            a &= 0xFF;
            r &= 0xFF;
            g &= 0xFF;
            b &= 0xFF;
            // Shifting alpha into the top byte makes any alpha of 128 or more give a negative int,
            // for example ARGB(255, 18, 52, 86) gives -15584170, and shifts never raise an
            // overflow.
            return (b | (g << 8) | (r << 16) | (a << 24));
        }
    }
}
