/*
 * Settings page where a site owner views and saves per-site archive options as properties of the
 * current web: access key, secret key, bucket, storage location, file extensions, day counts and
 * three archive switches. OnLoad first runs the base page's licence check. It then reads the web
 * application's job settings, and only when per-site settings are enabled does it show view 0 and,
 * on the first request, fill the controls from the web's property bag. On submit, the validated
 * values are written back through the Save helpers and committed, and the stored settings are then
 * checked against the storage service before a success message is shown. An exception in either
 * path is traced and surfaced to the user.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;


namespace BririMex.BrilaTo
{
    public class BrilaToSettings : GTWSSLayoutsPageBase
    {

        /// <summary>
        /// Protected fields are bound to the markup controls of the same ID; each text box and
        /// check box pairs with one web property name, and OnLoad and btnSubmit_Click use the same
        /// pairs.
        /// </summary>
        protected TextBox tbAccessKey;
        protected TextBox tbSecretKey;
        protected TextBox tbBucket;
        protected Button btnSubmit;
        protected ValidationSummary validationSummary;
        protected Label lblSettingStatus;
        protected RequiredFieldValidator rfvtbBucket;
        protected RequiredFieldValidator rfvSecretKey;
        protected RequiredFieldValidator rfvAccessKey;

        /// <summary>
        /// The day boxes carry required and regex validators, whose outcome btnSubmit_Click reads
        /// through Page.IsValid.
        /// </summary>
        protected CheckBox cbArchiveNewVersions;
        protected CheckBox cbArchiveAndDelete;
        protected TextBox tbArchiveDays;
        protected RequiredFieldValidator rfvArchiveDays;
        protected RegularExpressionValidator revArchiveDays;
        protected CheckBox cbRemoveOldArhived;
        protected TextBox tbRetireDays;
        protected RequiredFieldValidator rfvRetireDays;
        protected RegularExpressionValidator revtbRetireDays;

        protected DropDownList dplLocation;
        

        protected TextBox tbExtensions;

        protected override void OnLoad(EventArgs e)
        {
            try
            {
                BrilaToUtils.GTInit();
                //validate licence
                if (IsLicensed())
                {
                    //check job settings
                    BrilaToJobSettings js = BrilaToUtils.GetJobSettings(Web.Site.WebApplication);
                   
                    // Per-site settings are a web-application switch; when it is off, view 1 shows
                    // the error text and no control is filled.
                    if (js.AS3EnablePerSiteSettings)
                    {
                        mvMainInfo.ActiveViewIndex = 0;
                        SPWeb web = Web;
                        // Controls are filled only on the first request so that a postback keeps
                        // what the user typed; a property missing from the web leaves the control
                        // at its markup default.
                        if (!IsPostBack)
                        {
                           SetTBControl(web, tbAccessKey, GTAS3Constants.stAWSKeyPropName);
                           SetTBControl(web, tbSecretKey, GTAS3Constants.stAWSSecretPropName);
                           SetTBControl(web, tbBucket, GTAS3Constants.stAWSBucketPropName);
                           SetTBControl(web, tbRetireDays, GTAS3Constants.stRetireArchivedDocumentsOlderThan);
                           SetTBControl(web, tbExtensions, GTAS3Constants.stAutoArchiveExtensions);
                           SetTBControl(web, tbArchiveDays, GTAS3Constants.stAutoArchiveDays);
                            
                            // Each stored check box value must parse as a Boolean such as "True",
                            // which is what SaveCBControl writes; any other text throws and ends
                            // in the catch below.
                            SetCBControl(web, cbArchiveNewVersions, GTAS3Constants.stAutoArchiveNewDocs);
                            SetCBControl(web, cbArchiveAndDelete, GTAS3Constants.stAutoArchiveOldDocs);
                            SetCBControl(web, cbRemoveOldArhived, GTAS3Constants.stAutoArchiveRetireDocs);
                            // With per-site location allowed, the web's own value picks the item;
                            // otherwise the list is disabled and shows the web application's
                            // value.
                            if (js.AWSEnablePerSitetorageLocation)
                            {
                               
                                if (web.Properties.ContainsKey(GTAS3Constants.stAWSStorageLocation))
                                {
                                    // Any value other than "US" selects index 1, so a stored "EU"
                                    // gives 1; an absent property leaves the list unchanged.
                                    if (web.Properties[GTAS3Constants.stAWSStorageLocation] != "US")
                                    {
                                        dplLocation.SelectedIndex = 1;
                                    }
                                    else
                                    {
                                        dplLocation.SelectedIndex = 0;
                                    }
                                }
                            }
                            else
                            {
                                dplLocation.Enabled = false;
                                if (js.AWSStorageLocation != "US")
                                {
                                    dplLocation.SelectedIndex = 1;
                                }
                                else
                                {
                                    dplLocation.SelectedIndex = 0;
                                }
                            }
                        }
                        // This is set on every load, including postbacks; the click handler runs
                        // after OnLoad, so its success text replaces this after a good save.
                        lblSettingStatus.Text = string.Format(GTAS3Constants.stSettingInstructions,web.Title);
                       
                    }
                    else
                    {
                        mvMainInfo.ActiveViewIndex = 1;
                        // This branch runs only when the flag is false, so the appended text
                        // always ends in False.
                        lblErrorMsg.Text = GTAS3Constants.stNoPerSiteSettings+
                                    "settings.AS3EnablePerSiteSettings = " + js.AS3EnablePerSiteSettings;
                    }

                }
            }
            catch (Exception ex)
            {
                // The full exception goes to the trace log, while only its message is shown in the
                // error view.
                BrilaToUtils.LogTrace(TraceProvider.TraceSeverity.CriticalEvent,
                            ex.ToString(),"BrilaTo");
                mvMainInfo.ActiveViewIndex = 1;
                lblErrorMsg.Text = ex.Message;
            }
        }

        /// <summary>
        /// SetCBControl and SetTBControl copy a web property into a control only when the key
        /// exists.
        /// </summary>
        protected void SetCBControl(SPWeb site, CheckBox cb, string property)
        {
            if (site.Properties.ContainsKey(property))
            {
                cb.Checked = bool.Parse(site.Properties[property]);
            }
             
        }
        protected void SetTBControl(SPWeb site, TextBox tb, string property)
        {
            if (site.Properties.ContainsKey(property))
            {
                tb.Text = site.Properties[property];
            }

        }
        /// <summary>
        /// The text is written unchanged except for the bucket, which is normalised: " My Bucket "
        /// becomes " my bucket ", then "my bucket", then "my_bucket".
        /// </summary>
        protected void SaveTBControl(SPWeb site, TextBox tb, string property)
        {

            if (tb != tbBucket)
            {
                site.Properties[property] = tb.Text;
            }
            else
            {
                site.Properties[property] = tb.Text.ToLower().Trim().Replace(' ', '_');
            }

        }
        /// <summary>
        /// Stores the Boolean in its string form, "True" or "False", which SetCBControl later reads
        /// back with bool.Parse.
        /// </summary>
        protected void SaveCBControl(SPWeb site, CheckBox cb, string property)
        {
            site.Properties[property] = cb.Checked.ToString();
        }
        protected void btnSubmit_Click(object sender, EventArgs e)
        {
            try
            {
                // Nothing is written when any validator on the page fails.
                if (Page.IsValid)
                {

                    SPWeb web = Web;

                    SaveTBControl(web, tbAccessKey, GTAS3Constants.stAWSKeyPropName);
                    SaveTBControl(web, tbSecretKey, GTAS3Constants.stAWSSecretPropName);
                    SaveTBControl(web, tbBucket, GTAS3Constants.stAWSBucketPropName);
                    SaveTBControl(web, tbExtensions, GTAS3Constants.stAutoArchiveExtensions);
                    SaveTBControl(web, tbRetireDays, GTAS3Constants.stRetireArchivedDocumentsOlderThan);
                    SaveTBControl(web, tbArchiveDays, GTAS3Constants.stAutoArchiveDays);
                    SaveCBControl(web, cbArchiveNewVersions, GTAS3Constants.stAutoArchiveNewDocs);
                    SaveCBControl(web, cbArchiveAndDelete, GTAS3Constants.stAutoArchiveOldDocs);
                    SaveCBControl(web, cbRemoveOldArhived, GTAS3Constants.stAutoArchiveRetireDocs);
                    // The location is saved from the list's selected value even when OnLoad
                    // disabled the list.
                    web.Properties[GTAS3Constants.stAWSStorageLocation] = dplLocation.SelectedValue;
                    
                    // Both updates commit the property bag and the web before the access check
                    // runs, so a failing check leaves the values saved but shows no success text.
                    web.Properties.Update();
                    web.Update();
                    //check access 
                    AWSSettings aWSSettings;
                    BrilaToUtils.GetAWSSettings(web, out aWSSettings);
                    if (BrilaToUtils.CheckAWSAccessAndBucket(aWSSettings.awsKey, aWSSettings.awsSecret,
                                        aWSSettings.awsBucket, aWSSettings.StorageLocation))
                    {
                        lblSettingStatus.Text = string.Format(GTAS3Constants.SettingsSavedSuccessfully,web.Title);
                    }




                }
            }
            catch (Exception ex)
            {
                BrilaToUtils.LogTrace(TraceProvider.TraceSeverity.CriticalEvent,
                            ex.ToString(), "BrilaTo");
                // Errors here go through ReportErrorToUser instead of switching to view 1 as
                // OnLoad does.
                BrilaToUtils.ReportErrorToUser(ex.Message);
            }
        }
    }

}
