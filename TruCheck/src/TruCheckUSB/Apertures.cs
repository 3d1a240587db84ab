/*
 * Validates an aperture entry for WPF data binding through IDataErrorInfo. The indexer rewrites
 * Name in place, converts it to mil, and checks it against a range of 0 to 30. When the entry is a
 * maximum or minimum X-dimension, it also checks it against the opposite limit held in DimMinValue
 * or DimMaxValue. The result is returned as an error message, copied to Error and reflected in
 * isValid, where null means the entry passed. Callers set cultureInfo, the dimension flags and the
 * opposite limit before binding reads the indexer.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using TruCheckUSB;

namespace TruCheckUSB
{
    public class Apertures : System.ComponentModel.IDataErrorInfo 
    {
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Reset to true, with shownError reset to false, at the start of every indexer call, then
        /// set false by any failed check.
        /// </summary>
        public bool isValid { get; set; }

        public bool shownError { get; set; }

        /// <summary>
        /// Holds the message from the last indexer call, or null when that call passed.
        /// </summary>
        public string Error { get; set; }

        /// <summary>
        /// These mark this entry as the maximum or the minimum X-dimension. Either flag lets "n/a"
        /// through and turns on the cross-check against the other limit.
        /// </summary>
        public bool isDimMax { get; set; }
        public bool isDimMin { get; set; }

        /// <summary>
        /// The opposite limit as typed, read only when the matching flag is set and the limit is
        /// not "n/a".
        /// </summary>
        public string DimMaxValue { get; set; }
        public string DimMinValue { get; set; }

        /// <summary>
        /// Its decimal separator is stripped alongside the invariant one. It is read outside the
        /// try block, so it must be set before the indexer sees a non-null Name.
        /// </summary>
        public System.Globalization.CultureInfo cultureInfo { get; set; }
        
        
        /// <summary>
        /// The parameter is the bound property name and is not used; every call validates Name.
        /// </summary>
        public string this[string _apertureValue]
        {
            get
            {
                double apValue = 0,minValue=0;
                double maxValue = 30;
                bool isNotDefaultVersion = false;
                string errorMsg = null;

                isValid = true;
                shownError = false;

                // A null Name skips all checks and returns null.
                if (Name != null)
                {
                    // A " mil" suffix means the number is already in mil; without it the number is
                    // read as tenths of a mil.
                    if (Name.Trim().ToLower().Contains(" mil"))
                    {
                        isNotDefaultVersion = true;
                    }

                    // Removing the separator turns "5.9" into "59", which the division below turns
                    // back into 5.9, so "5.9" and "59" mean the same value.
                    if ((Name.Contains(System.Globalization.CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator)
                        || Name.Contains(cultureInfo.NumberFormat.NumberDecimalSeparator)) && (isNotDefaultVersion == false))
                    {
                        Name.Trim();
                        Name = Name.Replace(System.Globalization.CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator, "");
                        Name = Name.Replace(cultureInfo.NumberFormat.NumberDecimalSeparator, "");
                    }
                    else
                    {
                        Name.Trim();
                        // Reached for "5.9 mil", leaving "5.9" to be used as mil, and for a plain
                        // "59", which has nothing to remove.
                        Name = Name.Replace(" mil", "");
                    }
                    // The emulated marker is removed so that an emulated aperture is validated by
                    // its number alone.
                    if(Name.Contains(ApplicationInfo.TCControl.StringResources["apertureEmulated"].ToString()))
                    {
                        Name = Name.Replace(ApplicationInfo.TCControl.StringResources["apertureEmulated"].ToString(), "");
                        Name = Name.Trim();
                    }
                    
                    
                    try
                    {
                        // The auto options skip conversion and leave apValue at 0, which passes
                        // the range check.
                        if (!((Name.ToLower() == "auto aperture") || (Name == ApplicationInfo.TCControl.StringResources["apertureAuto"].ToString()) || 
                            (Name.ToLower() == "auto 80%") || (Name == ApplicationInfo.TCControl.StringResources["apertureAuto80"].ToString())))
                        {
                            if (!(((Name.ToLower() == "n/a") || (Name == ApplicationInfo.TCControl.StringResources["apertureNA"].ToString())) && (isDimMax || isDimMin)))
                            {
                                // Example: "59" gives 5.9, and "5.9 mil" gives 5.9 when the
                                // current culture reads "." as its decimal separator.
                                if (isNotDefaultVersion == false)
                                    apValue = (System.Convert.ToDouble(Name) / 10);
                                else
                                    apValue = (System.Convert.ToDouble(Name));
                            }
                        }
                        
                        // The range is 0 to 30 mil inclusive: 30 passes and 30.1 fails.
                        if (apValue < minValue)
                        {
                            errorMsg = "The value entered is less than " + minValue + " mil";
                            isValid = false;
                        }
                        else if (apValue > maxValue)
                        {
                            errorMsg = "The value entered is greater than " + maxValue + " mil";
                            isValid = false;
                        }

                        // The cross-checks run only when the range check passed and the entry
                        // itself is not "n/a".
                        if (isValid == true && Name != ApplicationInfo.TCControl.StringResources["apertureNA"].ToString() && Name.ToLower() != "n/a")
                        {
                            #region MinHighRestrictionCheck
                            // For a maximum entry, the minimum limit is converted to mil: text
                            // with " mil" is used as is, otherwise it is divided by 10. So a
                            // minimum of "80" becomes 8, and a maximum of "59" (5.9) is rejected.
                            if (isDimMax && !((DimMinValue.Trim().ToLower() == "n/a") || (DimMinValue.Trim() == ApplicationInfo.TCControl.StringResources["apertureNA"].ToString())))
                            {
                                String tempValue="";
                                if (DimMinValue.Trim().ToLower().Contains(" mil"))
                                {
                                    tempValue = DimMinValue.Replace(" mil", "");
                                }
                                else
                                {

                                    tempValue = ((Convert.ToDouble(DimMinValue) / 10).ToString());

                                }

                                if (apValue < Convert.ToDouble(tempValue))
                                {
                                    errorMsg = ApplicationInfo.TCControl.StringResources == null ? "The value for minimum X-dimension was set to be greater than the maximum X-dimension" : ApplicationInfo.TCControl.StringResources["MinXGtrMax"].ToString();
                                    isValid = false;
                                }
                            }
                            #endregion
                            #region MaxLowRestrictionCheck
                            // Mirror check for a minimum entry: it fails when it exceeds the
                            // converted maximum. For example, a minimum of "6 mil" against a
                            // maximum of "50" (5.0) is rejected.
                            if (isDimMin && !((DimMaxValue.Trim().ToLower() == "n/a") || (DimMaxValue.Trim() == ApplicationInfo.TCControl.StringResources["apertureNA"].ToString())))
                            {
                                String tempValue = "";
                                if (DimMaxValue.Trim().ToLower().Contains(" mil"))
                                {
                                    tempValue = DimMaxValue.Replace(" mil", "");
                                }
                                else
                                {

                                    tempValue = ((Convert.ToDouble(DimMaxValue) / 10).ToString());

                                }
                                if (apValue > Convert.ToDouble(tempValue))
                                {
                                    errorMsg = "The value for minimum X-dimension was set to be greater than the maximum X-dimension";
                                    isValid = false;
                                }
                            }
                            #endregion

                        }
                               
                        
                    }

                    catch (Exception e)
                    {
                        // Any failure inside the try, such as unparseable text, becomes the
                        // exception message followed by the accepted input formats.
                        errorMsg = e.Message + "\nInput Format: 5.9 mil, 5.9 or 59";
                        isValid = false;
                    }
                }
                // Error mirrors the returned message so both IDataErrorInfo members report the
                // same result.
                Error = errorMsg;
                return errorMsg;
                

            }
        }
    }
}
