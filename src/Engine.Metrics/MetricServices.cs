/*
 * Prepares an authenticated service proxy and uploads a serialized metrics payload through it.
 * When no proxy is supplied, BeginSession fills the factory's settings, builds a license from
 * configuration and stamps a time-based signature onto those settings. Only then does it create
 * and authenticate a new proxy. A supplied proxy is kept, and only the adapter id on the factory
 * settings is reset. SendMetrics relies on BeginSession having set the proxy.
 */
using System;
using System.IO;
using Intuit.Applications.ServiceProxy;
using Intuit.Applications.TI.Core;
using Intuit.Applications.TI.Core.Exceptions;
using NLog;

namespace Intuit.Applications.TI.Engine.Metrics
{
    public class MetricServices
    {
         // Do not change, must match server usage of signature
        private const string _SignatureString = "{0,4}y%!9,{1,2}#v^~|{2,2}Z&m,_{3,2}D@l^]{4,2}#*G;?{5,2}";
 
        private static NLog.Logger m_Logger = LogManager.GetCurrentClassLogger();
        private IServiceProxy m_ServiceProxy = null;
 
        /// <summary>
        /// Calling this throws, so instances are built only through the constructor that takes a
        /// proxy.
        /// </summary>
        private MetricServices()
        {
            throw new Exception("Do not use this constructor.");
        }

        /// <summary>
        /// A null proxy is allowed and is replaced in CreateServiceProxy. An empty customer account
        /// number or zip code in configuration is rejected here, before any network work.
        /// </summary>
        public MetricServices(IServiceProxy serviceProxy)
        {
            m_ServiceProxy = serviceProxy;
            if (Configuration.Instance.CustomerAccountNumber.Equals(string.Empty))
            {
                throw new ArgumentNullException("customeraccountnumber");
            }
            if (Configuration.Instance.CustomerZipcode.Equals(string.Empty))
            {
                throw new ArgumentNullException("customerZipcode");
            }            
        }

        private void CreateServiceProxy()
        {
            if (m_ServiceProxy == null)
            {
                ISettingsProxy settings = this.LoadSettings();
                ILicenseProxy license = this.CreateLicenseProxy();
                CreateSignature(settings);

                this.m_ServiceProxy = ServiceProxyFactory.CreateServiceProxy();
                try
                {
                    this.m_ServiceProxy.Authenticate(license);
                }
                catch (Exception e)
                {
                    m_Logger.ErrorException("The service proxy was unable to authenticate with ACS.", e);
                    // The error is logged with full detail, then rethrown as ServiceException
                    // carrying only the original message.
                    throw new ServiceException("Unable to authenticate with ACS: " + e.Message);
                }
            }
            else
            {
                ServiceProxyFactory.Settings.DESAdapterId = "EMC";
            }
        }

        private ILicenseProxy CreateLicenseProxy()
        {
            ILicenseProxy license = ServiceProxyFactory.CreateLicense();

            // Any product other than the two handled here is logged and throws, so no license is
            // returned for it.
            if (Configuration.Instance.Product == ProductType.TurboIncome)
            {
                license.Product = AuthenticatingProduct.TurboTax;
            }
            else if (Configuration.Instance.Product == ProductType.TurboTax)
            {
                license.Product = AuthenticatingProduct.TaxesOnline;
            }
            else
            {
                string mess = "Unexpected product in CreateLicenseProxy!";
                m_Logger.Error(mess);
                throw new Exception(mess);
            }

            license.CustomerId	= Configuration.Instance.CustomerAccountNumber;
            license.ZipCode		= Configuration.Instance.CustomerZipcode;
            license.IAMAuthId	= Configuration.Instance.AuthId;
            license.IAMTicket	= Configuration.Instance.IAMTicket;
            license.Realm	    = Configuration.Instance.RealmId;
            // The authorization header is added only when the core settings enable it for
            // sessions.
            if (CoreSettings.UseAuthHeaderForSessions())
            {
                license.AuthorizationHeader = Configuration.Instance.AuthorizationHeader;
            }

            return license;
        }

        private static void CreateSignature(ISettingsProxy settings)
        {
            try
            {
                DateTime now = DateTime.Now;
                // The day term is 1..7, the hour term 1..6, and the minute and second terms 1..4,
                // so the sum lies in 4..21 before the clamps. Example: day 10, hour 13, minute 40,
                // second 50 gives 4 + 2 + 3 + 4 = 13.
                int shift = (now.Day % 7 + 1) + (now.Hour % 6 + 1) + ((now.Minute / 15) + 1) + ((now.Second / 15) + 1);
                shift = Math.Min(shift, 20);
                shift = Math.Max(shift, 4);

                // The placeholders take year, month, day, second, hour and minute, right-aligned
                // to widths 4 and 2. Each character code of the result is then shifted left by the
                // computed amount.
                string signatureSeed = string.Format(_SignatureString, now.Year, now.Month, now.Day, now.Second, now.Hour, now.Minute);
                int[] signature = new int[signatureSeed.Length];
                for (int i = 0; i < signature.Length; i++)
                {
                    signature[i] = signatureSeed[i] << shift;
                }

                settings.Signature = signature;
                // The date saved is the same instant used for the seed and the shift.
                settings.SignatureDate = now;
            }
            catch (Exception e)
            {
                m_Logger.ErrorException("A problem occurred in service creating a signature.", e);
                throw;
            }
        }

        private ISettingsProxy LoadSettings()
        {
            ISettingsProxy settings = ServiceProxyFactory.Settings;
            settings.ACSAppId				= Constants.ACSAppId;
            settings.ACSAppPassword		    = Constants.ACSAppPassword;
            settings.ACSRenewThreshhold	    = 15;
            settings.ACSSessionDuration	    = 30;
            settings.ACSServiceUrl		    = Configuration.Instance.ACSServiceURL;
            settings.ACSRestServiceUrl      = Configuration.Instance.ACSRestServiceURL;
            settings.ACSUploadServiceUrl    = Configuration.Instance.ACSUploadURL;
            settings.ACSDownloadServiceUrl  = Configuration.Instance.ACSDownloadURL;
            settings.ConnectivityTimeout	= 3000;// helps when testing infrastructure broke because of no internet connection
            settings.DESServiceUrl		    = Configuration.Instance.DESServiceURL;
            settings.DownloadTimeout        = 3000;
            settings.UploadTimeout          = 3000;
            settings.DESAdapterId           = "EMC";

            return settings;
        }

        internal void BeginSession()
        {
            this.CreateServiceProxy();
        }

        /// <summary>
        /// Rewinds the payload and submits all of it as one string. Disposing the StreamReader also
        /// closes metricsPayload, so the stream cannot be read again afterward. Errors are logged
        /// and rethrown unchanged.
        /// </summary>
        public void SendMetrics(Stream metricsPayload)
        {
            try
            {
                metricsPayload.Seek(0, SeekOrigin.Begin);
                using (StreamReader reader = new StreamReader(metricsPayload))
                {
                    string metricsPayloadString = reader.ReadToEnd();
                    this.m_ServiceProxy.SubmitMetrics(metricsPayloadString);
                }
            }
            catch (Exception e)
            {
                m_Logger.ErrorException("A problem occurred in service submitting metrics.", e);
                throw; 
            }
        }
    }
}
