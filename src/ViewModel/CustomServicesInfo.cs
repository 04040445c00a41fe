/*
 * Editable, change-notifying model of one custom map service connection, built either from saved
 * data or from defaults (WMTS with an empty URL). ToSaveData turns it back into save data and
 * stores the normalized absolute URL. Setting the service type resets the version to that type's
 * default.
 */
using System;
using System.ComponentModel.DataAnnotations;
using BelbeRio.Model;
using BelbeRio.Model.DataPersistence;

namespace BelbeRio.ViewModel
{
    public class CustomServicesInfo: ValidateModelBase
    {
        private IServicesType _serviceType;
        private string _servicesVersion;
        private string _servicesUrl;
        private string _customName;
        private string _userName;
        private string _password;

        /// <summary>
        /// ServiceType is set first because its setter writes the default version; the saved
        /// version then replaces it.
        /// </summary>
        public CustomServicesInfo(CustomServicesSaveData saveData)
        {
            ServiceType = ServicesTypeEnum.Get(saveData.ServicesType);
            ServicesVersion = saveData.Version;
            ServicesUrl = saveData.Url;
            CustomName = saveData.Name;
            UserName = saveData.UserName;
            Password = saveData.Password;
        }

        public CustomServicesInfo()
        {
            this.ServiceType = ServicesTypeEnum.WMTS;
            this.ServicesUrl = "";
        }

        public   bool ToSaveData(out CustomServicesSaveData saveData)
        {
            saveData = null;
            if (!Uri.TryCreate(ServicesUrl, UriKind.Absolute, out Uri url))
            {
                return false;
            }

            saveData = new CustomServicesSaveData(CustomName, url.AbsoluteUri, ServiceType.GetName(), ServicesVersion) ;
            saveData.UserName = UserName;
            saveData.Password = Password;

            return true;
        }

        /// <summary>
        /// Accepts any absolute URI whatever its scheme; ValidURL is stricter and accepts only http
        /// or https.
        /// </summary>
        public bool IsUrlValid()
        {
            if (!Uri.TryCreate(ServicesUrl, UriKind.Absolute, out Uri url))
            {
                return false;
            }

            return true;
        }

        public IServicesType ServiceType
        {
            get => _serviceType;
            set
            {
                // Only a change to a different IServicesType class applies, so setting another
                // instance of the same class keeps the current version.
                if (_serviceType == null || value.GetType() != _serviceType.GetType())
                {
                    Set(ref _serviceType, value);
                    // Switching type discards the version chosen earlier and uses the new type's
                    // default.
                    ServicesVersion = _serviceType.GetDefaultVersion();
                }
            }
        }

        public string ServicesVersion 
        { 
            get => _servicesVersion;
            set => Set(ref _servicesVersion, value); 
        }

        [Required(ErrorMessage = "url不能为空")]
        [ValidURL(ErrorMessage = "url不合法")]
        public string ServicesUrl 
        { 
            get => _servicesUrl; 
            set => Set(ref _servicesUrl, value); 
        }

        [Required(ErrorMessage = "自定义名字不能为空")]
        public string CustomName 
        { 
            get => _customName; 
            set => Set(ref _customName, value); 
        }

        public string UserName 
        { 
            get => _userName; 
            set => Set(ref _userName, value); 
        }

        public string Password 
        { 
            get => _password; 
            set => Set(ref _password, value); 
        }
    }
}
