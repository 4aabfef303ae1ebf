/*
 * Handles the registration form's submit. It shows a progress indicator, then checks that the
 * required entries are filled and that the typed captcha matches. If both pass, it builds a JSON
 * request and hands it to RestService.CallService under the name "Register". servingType selects
 * one of three nearly identical branches that differ in eventTyp and in the extra fields sent.
 * Every failure path hides progress and shows an alert, and a thrown exception only hides
 * progress.
 */
using System;
using System.Net.Http;

using Xamarin.Forms;
using SkiaSharp.Views.Forms;

using SkiaSharp;

using Newtonsoft.Json.Linq;
using LormeLin.Data;

namespace LormeLin.Pages
{
    public partial class Register : ContentPage
    {
        /// <summary>
        /// Event-handler signature; neither s nor e is read.
        /// </summary>
        public void OnRegister(object s, EventArgs e)
        {
            lblProgress.Text = "Registering...";
            // Progress is shown before any validation, so every rejecting branch below must call
            // hideProgress itself.
            showProgress();

            try
            {
                // servingType 2 sends eventTyp "REGISTERX" plus dor, uls, nok and relation, 1
                // sends "REGISTER", and any other value sends "REGISTERO".
                if (servingType == 2)
                {
                    // Each field must be non-null and non-empty, but whitespace such as " "
                    // passes. lastUnitId is required only in this branch.
                    if (txticno.Text != null && txtmobileno.Text != null && txtname.Text != null && captahaEntry.Text != null && lastUnitId != null && txticno.Text != "" && txtmobileno.Text != "" && txtname.Text != "" && captahaEntry.Text != "" && lastUnitId != "")
                    {
                        // The check is an exact, case-sensitive match against the stored captcha
                        // text (captchaCode).
                        if (captahaEntry.Text == captchaCode)
                        {
                            dynamic request = new JObject();

                            // srvcID is the same "F000" in all three branches; the server is told
                            // the variant by registerType and eventTyp.
                            request["srvcID"] = "F000";
                            request["icno"] = txticno.Text;
                            request["mobileno"] = txtmobileno.Text;
                            request["lastname"] = txtname.Text;
                            // pan and email are not validated, so they may be null or empty and
                            // are sent as they are.
                            request["pan"] = txtpan.Text;
                            request["email"] = txtemail.Text;
                            // The fixed format with InvariantCulture gives, for example,
                            // 1990-03-07 whatever the device locale.
                            request["dob"] = dob.Date.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                            request["registerType"] = servingType;
                            request["eventTyp"] = "REGISTERX";
                            request["dor"] = dor.Date.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                            // uls carries lastUnitId, which the check above guarantees is
                            // non-empty here.
                            request["uls"] = lastUnitId;
                            request["nok"] = txtNOK.Text;
                            request["relation"] = relation;

                            RestService objService = new RestService();

                            // The call's result is not inspected, and progress is not hidden on
                            // this path.
                            objService.CallService("Register", request);
                        }
                        else
                        {
                            hideProgress();
                            DisplayAlert("Wrong Captcha", "Please check and try again!", "Try Again");
                            // The wrong entry is cleared so the user types the captcha again from
                            // scratch.
                            captahaEntry.Text = "";
                            // Asks the SkiaSharp canvas to repaint its surface after a failed
                            // attempt.
                            canvasView.InvalidateSurface();
                        }
                    }
                    else
                    {
                        hideProgress();
                        // DisplayAlert is not awaited, so the method returns while the alert is
                        // still showing.
                        DisplayAlert("Invalid Operation", "Please Enter all Input", "Ok");
                    }
                }
                else if (servingType == 1)
                {
                    // Same required-field check as the servingType 2 branch, but without
                    // lastUnitId.
                    if (txticno.Text != null && txtmobileno.Text != null && txtname.Text != null && captahaEntry.Text != null && txticno.Text != "" && txtmobileno.Text != "" && txtname.Text != "" && captahaEntry.Text != "")
                    {
                        if (captahaEntry.Text == captchaCode)
                        {
                            dynamic request = new JObject();

                            request["srvcID"] = "F000";
                            request["icno"] = txticno.Text;
                            request["mobileno"] = txtmobileno.Text;
                            request["lastname"] = txtname.Text;
                            request["pan"] = txtpan.Text;
                            request["email"] = txtemail.Text;
                            request["dob"] = dob.Date.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                            request["registerType"] = servingType;
                            // Unlike the servingType 2 branch, no dor, uls, nok or relation fields
                            // are added.
                            request["eventTyp"] = "REGISTER";

                            RestService objService = new RestService();

                            objService.CallService("Register", request);
                        }
                        else
                        {
                            hideProgress();
                            DisplayAlert("Wrong Captcha", "Please check and try again!", "Try Again");
                            captahaEntry.Text = "";
                            canvasView.InvalidateSurface();
                        }
                    }
                    else
                    {
                        hideProgress();
                        DisplayAlert("Invalid Operation", "Please Enter all Input", "Ok");
                    }
                }
                else
                {
                    // Fallback for any servingType other than 1 or 2, such as 0 or 3.
                    if (txticno.Text != null && txtmobileno.Text != null && txtname.Text != null && captahaEntry.Text != null && txticno.Text != "" && txtmobileno.Text != "" && txtname.Text != "" && captahaEntry.Text != "")
                    {
                        if (captahaEntry.Text == captchaCode)
                        {
                            dynamic request = new JObject();

                            request["srvcID"] = "F000";
                            request["icno"] = txticno.Text;
                            request["mobileno"] = txtmobileno.Text;
                            request["lastname"] = txtname.Text;
                            request["pan"] = txtpan.Text;
                            request["email"] = txtemail.Text;
                            request["dob"] = dob.Date.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                            request["registerType"] = servingType;
                            request["eventTyp"] = "REGISTERO";

                            RestService objService = new RestService();

                            objService.CallService("Register", request);
                        }
                        else
                        {
                            hideProgress();
                            DisplayAlert("Wrong Captcha", "Please check and try again!", "Try Again");
                            captahaEntry.Text = "";
                            canvasView.InvalidateSurface();
                        }
                    }
                    else
                    {
                        hideProgress();
                        DisplayAlert("Invalid Operation", "Please Enter all Input", "Ok");
                    }
                }

            }catch(Exception)
            {
                // The exception is swallowed, so the user gets no alert, only the progress
                // indicator disappearing.
                hideProgress();
            }
        }
    }
}
