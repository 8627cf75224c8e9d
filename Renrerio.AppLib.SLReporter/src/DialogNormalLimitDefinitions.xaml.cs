/*
 * Lets a user enter their own normal-limit coefficients for two parameter sets, amplitude and CV,
 * check them, and write them into the supplied NormalLimits and to a file. Each set has a
 * constant, an age coefficient and a height coefficient. Loading fills six text boxes from the
 * existing definitions and only then wires the handlers. Any edit enables Save and that set's
 * validate button, whose enabled state marks the set as not yet checked. One Validate routine
 * parses and checks a set for the validate buttons, for Save and, through Save, for the Closed
 * handler; Save and Cancel set btnClik so closing does not ask again.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Renrerio.AppLib.SLReporter.Resources.Localization;
using Renrerio.ClassLibrary.SLDataStore;
using Renrerio.ClassLibrary.SLPacketLib;
using Renrerio.ClassLibrary.SysCoreLib.Helpers;

namespace Renrerio.AppLib.SLReporter;

/// <summary>Logic for DialogNormalLimitDefinitions.xaml</summary>
public partial class DialogNormalLimitDefinitions : Window
{
    /// <summary>
    /// Default text shown for every coefficient box when there is no user definition to load.
    /// </summary>
    private const string CCOEFFICIENT = "0.0";
    private readonly string path;
    private readonly NormalLimits normalLimits;
    /// <summary>
    /// Set by Save and Cancel; if it is still false when the window closes, the window was shut
    /// some other way and pending edits lead to a save prompt.
    /// </summary>
    private bool btnClik;

    /// <summary>
    /// Reached only through the public constructor, which then stores the path and limits that the
    /// Loaded and Save handlers use.
    /// </summary>
    private DialogNormalLimitDefinitions()
    {
        InitializeComponent();
        btnCancelChanges.Click += BtnCancelChanges_Click;
        Loaded += DialogEditNormalLimitDefinitions_Loaded;
        Closed += DialogEditNormalLimitDefinitions_Closed;
    }

    /// <summary>Конструктор</summary>
    /// <param name="path">Путь для записи норм из таблицы</param>
    /// <param name="normalLimits">Нормы из таблицы</param>
    public DialogNormalLimitDefinitions(string path, NormalLimits normalLimits) : this()
    {
        this.path = path;
        this.normalLimits = normalLimits;
    }

    private void DialogEditNormalLimitDefinitions_Loaded(object sender, RoutedEventArgs e)
    {
        // Defaults are written first so that a null normalLimits or a missing definition still
        // leaves each box holding 0.0.
        txtAmpConstant.Text = CCOEFFICIENT;
        txtAmpAgeCoefficient.Text = CCOEFFICIENT;
        txtAmpHeightCoefficient.Text = CCOEFFICIENT;
        if (normalLimits != null && normalLimits.UserDefinedAmplitude != null)
        {
            txtAmpConstant.Text = normalLimits.UserDefinedAmplitude.Constant.ToString();
            txtAmpAgeCoefficient.Text = normalLimits.UserDefinedAmplitude.AgeCoefficient.ToString();
            txtAmpHeightCoefficient.Text = normalLimits.UserDefinedAmplitude.HeightCoefficient.ToString();
        }

        txtCvConstant.Text = CCOEFFICIENT;
        txtCvAgeCoefficient.Text = CCOEFFICIENT;
        txtCvHeightCoefficient.Text = CCOEFFICIENT;
        if (normalLimits != null && normalLimits.UserDefinedCV != null)
        {
            txtCvConstant.Text = normalLimits.UserDefinedCV.Constant.ToString();
            txtCvAgeCoefficient.Text = normalLimits.UserDefinedCV.AgeCoefficient.ToString();
            txtCvHeightCoefficient.Text = normalLimits.UserDefinedCV.HeightCoefficient.ToString();
        }

        // Handlers are attached only after the boxes are filled, so setting the initial text does
        // not raise the TextChanged handlers and mark both sets as edited.
        btnAmpValidate.Click += BtnAmpValidate_Click;
        btnCvValidate.Click += BtnCvValidate_Click;
        btnSave.Click += BtnSave_Click;
        txtAmpConstant.TextChanged += TxtAmp_TextChanged;
        txtAmpAgeCoefficient.TextChanged += TxtAmp_TextChanged;
        txtAmpHeightCoefficient.TextChanged += TxtAmp_TextChanged;
        txtAmpConstant.GotFocus += TxtBox_GotFocus;
        txtAmpAgeCoefficient.GotFocus += TxtBox_GotFocus;
        txtAmpHeightCoefficient.GotFocus += TxtBox_GotFocus;
        txtCvConstant.TextChanged += TxtCV_TextChanged;
        txtCvAgeCoefficient.TextChanged += TxtCV_TextChanged;
        txtCvHeightCoefficient.TextChanged += TxtCV_TextChanged;
        txtCvConstant.GotFocus += TxtBox_GotFocus;
        txtCvAgeCoefficient.GotFocus += TxtBox_GotFocus;
        txtCvHeightCoefficient.GotFocus += TxtBox_GotFocus;
        btnCancelChanges.Focus();

        var settings = ((App)Application.Current).Settings;
        // The boxes stay editable unless both the local-user lock and the secure remote install
        // flags are set.
        txtAmpConstant.IsEnabled = txtAmpAgeCoefficient.IsEnabled = txtAmpHeightCoefficient.IsEnabled =
            txtCvConstant.IsEnabled = txtCvAgeCoefficient.IsEnabled = txtCvHeightCoefficient.IsEnabled =
                !settings.IsLockLocalUser || !settings.IsSecureRemoteInstall;
    }

    private void TxtBox_GotFocus(object sender, RoutedEventArgs e)
    {
        // Selecting all on focus lets a typed value replace the whole field.
        if (sender is TextBox)
        {
            ((TextBox)sender).SelectAll();
        }
    }

    private void TxtAmp_TextChanged(object sender, TextChangedEventArgs e)
    {
        // An enabled validate button means the set changed since its last successful check.
        btnSave.IsEnabled = btnAmpValidate.IsEnabled = true;
    }

    private void TxtCV_TextChanged(object sender, TextChangedEventArgs e)
    {
        btnSave.IsEnabled = btnCvValidate.IsEnabled = true;
    }

    private void BtnSave_Click(object sender, RoutedEventArgs e)
    {
        btnClik = true;
        // Both sets are always parsed, but a failure blocks saving only while that set's validate
        // button is enabled; a set that was never edited or already passed does not stop the save.
        var isValidAmp = ValidateAmpLLN(out var ampLLN, out var nlAmp);
        if (btnAmpValidate.IsEnabled && !isValidAmp)
        {
            return;
        }

        var isValidCv = ValidateCvLLN(out var cvLLN, out var nlCV);
        if (btnCvValidate.IsEnabled && !isValidCv)
        {
            return;
        }

        // The old definitions are kept so their BilateralDiffPercent, which this dialog does not
        // edit, carries over to the new objects.
        ParameterNormalLimit ampDef = normalLimits.UserDefinedAmplitude;
        ParameterNormalLimit cvDef = normalLimits.UserDefinedCV;

        normalLimits.UseRecommended = NormalLimitsOption.UseCustom;

        if (ampDef != null)
        {
            ampLLN.BilateralDiffPercent = ampDef.BilateralDiffPercent;
        }

        normalLimits.UserDefinedAmplitude = ampLLN;

        if (cvDef != null)
        {
            cvLLN.BilateralDiffPercent = cvDef.BilateralDiffPercent;
        }

        normalLimits.UserDefinedCV = cvLLN;

        // The target folder is created first so the save can write to a path whose directory does
        // not exist yet.
        FileHelper.CreateDirectoryIfNotExists(Path.GetDirectoryName(path));
        normalLimits.Save(path);

        // After saving, the new values are also copied into the old definition objects, so any
        // other holder of those objects sees the edits.
        if (ampDef != null)
        {
            ampDef.Constant = ampLLN.Constant;
            ampDef.AgeCoefficient = ampLLN.AgeCoefficient;
            ampDef.HeightCoefficient = ampLLN.HeightCoefficient;
        }

        if (cvDef != null)
        {
            cvDef.Constant = cvLLN.Constant;
            cvDef.AgeCoefficient = cvLLN.AgeCoefficient;
            cvDef.HeightCoefficient = cvLLN.HeightCoefficient;
        }

        // DialogResult is set only while the window is active; when Save runs from the Closed
        // handler, only the save itself takes effect.
        if (IsActive)
        {
            DialogResult = true;
        }

        Close();
    }

    private void BtnCvValidate_Click(object sender, RoutedEventArgs e)
    {
        // Nothing happens here on failure, because Validate has already shown its own error popup.
        if (ValidateCvLLN(out _, out _))
        {
            new PopupInformation(
                    $"{FindResource("m_CVPassed")}",
                    FindResource("m_CV").ToString(),
                    MessageBoxButton.OK, MessageBoxImage.Asterisk)
                .ShowDialog();
            btnSave.IsEnabled = true;
            // Only a set that passed is marked as checked; a set that fails stays pending, so
            // Save checks it again and is blocked by it.
            btnCvValidate.IsEnabled = false;
        }
    }

    private void BtnAmpValidate_Click(object sender, RoutedEventArgs e)
    {
        if (ValidateAmpLLN(out _, out _))
        {
            new PopupInformation(
                    $"{FindResource("m_AmplitudePassed")}",
                    FindResource("m_Amplitude").ToString(),
                    MessageBoxButton.OK, MessageBoxImage.Asterisk).
                ShowDialog();
            btnSave.IsEnabled = true;
            btnAmpValidate.IsEnabled = false;
        }
    }

    private bool ValidateCvLLN(out ParameterNormalLimit lln, out float nl)
    {
        // The CV set passes when the limit from CalcLLN(40, 172) lies between 35 and 65 inclusive.
        return Validate(out lln, out nl, txtCvConstant, txtCvHeightCoefficient, txtCvAgeCoefficient,
            btnCvValidate, global::Renrerio.AppLib.SLReporter.Resources.Localization.Language.m_CV, 35, 65);
    }

    private bool ValidateAmpLLN(out ParameterNormalLimit lln, out float nl)
    {
        // The amplitude set passes when the limit from CalcLLN(40, 172) lies between 2 and 10
        // inclusive.
        return Validate(out lln, out nl, txtAmpConstant, txtAmpHeightCoefficient, txtAmpAgeCoefficient,
            btnAmpValidate, global::Renrerio.AppLib.SLReporter.Resources.Localization.Language.m_Height, 2, 10);
    }

    /// <summary>
    /// Checks in order that the constant is numeric, then the age coefficient, then the height
    /// coefficient, then that the computed limit is in range, and stops at the first failure. The
    /// parsed values are returned in lln either way, and nl stays NaN unless the range step is
    /// reached.
    /// </summary>
    private bool Validate(out ParameterNormalLimit lln, out float nl,
        TextBox txtConstant, TextBox txtHeightCoefficient, TextBox txtAgeCoefficient,
        Button btnValidate, string cLLN, int nlValMore, int nlValLess)
    {
        lln = new ParameterNormalLimit(normalLimits.IsTemperateCompensationEnabled);
        var cons = float.NaN;
        var coefA = float.NaN;
        var coefH = float.NaN;
        // A blank box counts as 0; otherwise a comma becomes a dot and the text is parsed with the
        // invariant culture. So "1,5" and "1.5" both give 1.5, and "abc" gives NaN.
        if (string.IsNullOrEmpty(txtConstant.Text.Trim()))
        {
            cons = 0;
        }
        else
        {
            // If TryParse fails, it writes 0 to the out variable, so NaN is put back for the
            // check below.
            if (!float.TryParse(txtConstant.Text.Trim().Replace(',', '.'),
                NumberStyles.Float, CultureInfo.InvariantCulture, out cons))
            {
                cons = float.NaN;
            }
        }

        lln.Constant = cons;

        if (string.IsNullOrEmpty(txtHeightCoefficient.Text.Trim()))
        {
            coefH = 0;
        }
        else
        {
            if (!float.TryParse(txtHeightCoefficient.Text.Trim().Replace(',', '.'),
                NumberStyles.Float, CultureInfo.InvariantCulture, out coefH))
            {
                coefH = float.NaN;
            }
        }

        lln.HeightCoefficient = coefH;

        if (string.IsNullOrEmpty(txtAgeCoefficient.Text.Trim()))
        {
            coefA = 0;
        }
        else
        {
            if (!float.TryParse(txtAgeCoefficient.Text.Trim().Replace(',', '.'),
                NumberStyles.Float, CultureInfo.InvariantCulture, out coefA))
            {
                coefA = float.NaN;
            }
        }

        lln.AgeCoefficient = coefA;
        nl = float.NaN;

        var isValid = true;
        if (float.IsNaN(cons))
        {
            // The non-numeric popup appears only while the validate button is enabled, so during
            // Save a set that was not edited fails quietly.
            if (btnValidate.IsEnabled)
            {
                new PopupInformation(
                        FindResource("m_ConstantMustBeNumericValue").ToString(),
                        cLLN,
                        MessageBoxButton.OK, MessageBoxImage.Error)
                    .ShowDialog();
            }

            isValid = false;
        }
        else
        {
            var goodAge = ValidateCoefficientCommon(
                coefA,
                btnValidate,
                global::Renrerio.AppLib.SLReporter.Resources.Localization.Language.m_Age,
                cLLN);
            if (goodAge)
            {
                var goodHeight = ValidateCoefficientCommon(
                    coefH,
                    btnValidate,
                    global::Renrerio.AppLib.SLReporter.Resources.Localization.Language.m_Height,
                    cLLN);

                if (goodHeight)
                {
                    nl = lln.CalcLLN(40, 172);
                    // With the amplitude bounds 2 and 10, a result of 1.9 or 10.1 fails while 2
                    // and 10 pass. A NaN result fails too. This popup is shown whatever the button
                    // state.
                    if (float.IsNaN(nl) || nl < nlValMore || nl > nlValLess)
                    {
                        new PopupInformation(
                                $"{FindResource("m_AmplitudeFailed")}",
                                cLLN, MessageBoxButton.OK,
                                MessageBoxImage.Error)
                            .ShowDialog();
                        goodHeight = false;
                    }
                }

                isValid = goodHeight;
            }
            else
            {
                isValid = false;
            }
        }

        return isValid;
    }

    // ReSharper disable once InconsistentNaming
    private bool ValidateCoefficientCommon(float coeffValue, Button btnValidate, string errorPrefix, string errorCaption)
    {
        // Accepts a coefficient only if it is a number no greater than zero, so 0 and -0.3 pass
        // while 0.1 and NaN fail. Its popups, like the constant's, appear only while the validate
        // button is enabled.
        var isValid = false;
        if (float.IsNaN(coeffValue))
        {
            if (btnValidate.IsEnabled)
            {
                new PopupInformation(
                        $"{errorPrefix} {FindResource("m_CoefficientMustBeNumericValue")}",
                        errorCaption,
                        MessageBoxButton.OK, MessageBoxImage.Error)
                    .ShowDialog();
            }
        }
        else if (coeffValue > 0f)
        {
            if (btnValidate.IsEnabled)
            {
                new PopupInformation(
                        $"{errorPrefix} {FindResource("m_CoefficientMustLessZero")}", errorCaption,
                        MessageBoxButton.OK, MessageBoxImage.Error)
                    .ShowDialog();
            }
        }
        else
        {
            isValid = true;
        }

        return isValid;
    }

    private void BtnCancelChanges_Click(object sender, RoutedEventArgs e)
    {
        // Marks the close as deliberate so the Closed handler does not offer to save.
        btnClik = true;
        DialogResult = false;
        Close();
    }

    private void DialogEditNormalLimitDefinitions_Closed(object sender, EventArgs e)
    {
        // Prompts only when the window was closed without Save or Cancel and at least one set
        // still has unchecked edits.
        if (!btnClik && (btnAmpValidate.IsEnabled || btnCvValidate.IsEnabled))
        {
            var isSave = new PopupInformation(
                    FindResource("m_SaveChangesMessage").ToString(),
                    FindResource("m_Settings").ToString(),
                    MessageBoxButton.YesNo, MessageBoxImage.Question)
                .ShowDialog();

            // ShowDialog returns a nullable bool, and only an explicit true counts as yes. Save
            // then validates and writes as if its button had been pressed.
            if (isSave != null && (bool)isSave)
            {
                BtnSave_Click(null, null);
            }
        }
    }
}
