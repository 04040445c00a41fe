/*
 * View model for the dialog that creates or edits a custom map service connection held in a
 * CustomServicesInfo. An empty URL means create mode and a non-empty URL means edit mode, which
 * sets the title and whether the original name may be kept. Changing the service type refreshes
 * the version and example URL lists. OK checks the URL, then the name's length and characters,
 * then that the name is unique, and only then sends "closeOk" to CreateConnectionWindow. ValidURL
 * is a validation attribute that accepts only absolute http or https URLs.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using BelbeRio.Model;
using BelbeRio.Model.DataPersistence;

namespace BelbeRio.ViewModel
{
    public class CreateConnectionWindowVM : ViewModelBase
    {
        #region ServicesType
        /// <summary>
        /// Static, so a new connection starts with the service type last chosen in any dialog of
        /// this kind; updateExampleUrlList keeps it current.
        /// </summary>
        private static IServicesType DefaultServicesType = ServicesTypeEnum.WMTS;
        /// <summary>
        /// The fixed set of service types offered in the type picker.
        /// </summary>
        private static IList<IServicesType> servicesTypeList = new List<IServicesType>()
        {
            ServicesTypeEnum.WMTS,
            ServicesTypeEnum.WMS
        };
        #endregion

        private CustomServicesInfo _customServicesInfo = null;

        /// <summary>
        /// Filled only in edit mode, so that saving under the same name does not count as a
        /// duplicate.
        /// </summary>
        private string _originalName { get; } = null;
        public CreateConnectionWindowVM(CustomServicesInfo info)
        {
            _customServicesInfo = info;

            if (info.ServicesUrl.Length > 0)
            {
                WindowTitle = Properties.BelbeRioRes.IDS_CUSTOMSERVICES_EDIT_TITLE_LOCALNAME;
                _isCreate = false;
                _originalName = info.CustomName;
            }
            else
            {
                WindowTitle = Properties.BelbeRioRes.IDS_CUSTOMSERVICES_NEW_TITLE_LOCALNAME;
                _isCreate = true;
                // A new connection starts with the type last chosen in any dialog; the ServiceType
                // setter also resets the version to that type's default.
                _customServicesInfo.ServiceType = DefaultServicesType;
            }
            // Raises the list changes once so the initial type's versions and example URLs appear.
            updateExampleUrlList();
            ServicesTypeChangedCommand = new RelayCommand(updateExampleUrlList);
            OkCommand = new RelayCommand(okClicked);
        }
        private bool _isCreate { get; }
        public string WindowTitle { get; }
        public IList<IServicesType> ServicesTypeList { get => servicesTypeList; }
        /// <summary>
        /// Computed from the service type, so it raises no change of its own; updateExampleUrlList
        /// raises it.
        /// </summary>
        public IList<string> ServicesVersionTypeList { get => CustomServicesInfo.ServiceType.GetVersionList(); }
        public RelayCommand ServicesTypeChangedCommand { get; }
        public RelayCommand OkCommand { get; }
        /// <summary>
        /// True only when editing and the name is unchanged; in create mode every name goes through
        /// the duplicate check.
        /// </summary>
        private bool isOriginalName(string name)
        {
            if (!_isCreate && name == _originalName)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// The checks run in a fixed order and only the first one that fails is reported; the
        /// dialog stays open until all of them pass.
        /// </summary>
        private void okClicked()
        {
            char unsupportChar = ' ';
            if (!CustomServicesInfo.IsUrlValid())
            {
                WindowManager.ErrorMessageWindow(Properties.BelbeRioRes.IDS_CUSTOMSERVICES_INVALID_URL_LOCALNAME);
            }
            else if (CustomServicesInfo.CustomName == null || CustomServicesInfo.CustomName.Length < 1 || CustomServicesInfo.CustomName.Length > 255 || UnSupportChar.HasUnsupportChar(CustomServicesInfo.CustomName, ref unsupportChar))
            {
                // The message lists every unsupported character, not just the one that was found.
                string unsupportCharStr = UnSupportChar.GetUnsupportCharString();
                WindowManager.ErrorMessageWindow($"{Properties.BelbeRioRes.IDS_CUSTOMSERVICES_UNSUPPORT_CHAR_LOCALNAME}{unsupportCharStr}");

            }
            else if (!isOriginalName(CustomServicesInfo.CustomName) && MapLayerInfo.IsNameExists(CustomServicesInfo.CustomName))
            {
                WindowManager.ErrorMessageWindow(Properties.BelbeRioRes.IDS_CUSTOMSERVICES_NAME_EXISTS_LOCALNAME);
            }
            else
            {
                Messenger.Default.Send<string, View.CreateConnectionWindow>("closeOk");
            }
        }
        /// <summary>
        /// Besides refreshing the dependent lists, this saves the current type as the default for
        /// the next new connection.
        /// </summary>
        private void updateExampleUrlList()
        {
            this.RaisePropertyChanged("ExampleUrlList");
            this.RaisePropertyChanged("ServicesVersionTypeList");
            DefaultServicesType = CustomServicesInfo.ServiceType;
        }
        public IList<string> ExampleUrlList { get => CustomServicesInfo.ServiceType.GetExampleUrlList(); }
        public CustomServicesInfo CustomServicesInfo { get => _customServicesInfo; }
    }

    public class ValidURL : ValidationAttribute
    {
        public ValidURL() : base("url no valid")
        {
        }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            var url = value.ToString();

            if (Uri.TryCreate(url, UriKind.Absolute, out Uri uri))
            {
                if (uri.Scheme == Uri.UriSchemeHttps ||
                    uri.Scheme == Uri.UriSchemeHttp)
                {
                    return ValidationResult.Success;
                }
            }
            return new ValidationResult(FormatErrorMessage(validationContext.MemberName));
        }
    }
}
