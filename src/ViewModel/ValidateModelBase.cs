/*
 * Gives view models IDataErrorInfo validation driven by data-annotation attributes. When a binding
 * asks for a property's error, the indexer validates that property's current value and records or
 * removes its message in dataErrors. IsValidated reports whether any entry remains. StopValidate
 * clears the record and hides messages from bindings; StartValidate shows them again.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Windows;

namespace BelbeRio.ViewModel
{ 
    public class ValidateModelBase : ViewModelBase, IDataErrorInfo
    {
        public bool IsValidated
        {
            get { return !dataErrors.Any(); }
        }

        public Dictionary<string, string> dataErrors = new Dictionary<string, string>();
        private bool needValidate = true;

        public void StopValidate()
        {
            needValidate = false;
            dataErrors.Clear();
            RaisePropertyChanged("IsValidated");
        }

        public void StartValidate()
        {
            needValidate = true;
        }

        public string this[string columnName]
        {
            get
            {
                ValidationContext validationContext = new ValidationContext(this, null, null) { MemberName = columnName };
                var results = new List<ValidationResult>();
                // columnName must name a public property of the runtime type; otherwise
                // GetProperty returns null and the call throws.
                Validator.TryValidateProperty(this.GetType().GetProperty(columnName).GetValue(this, null), validationContext, results);

                if (results.Count > 0)
                {
                    var propertyErrors = string.Join(Environment.NewLine, results.Select(r => r.ErrorMessage).ToArray());
                    // The error is recorded even while validation is stopped, so IsValidated can
                    // turn false again after StopValidate; only the message returned to the
                    // binding is suppressed.
                    AddError(dataErrors, columnName, propertyErrors);
                    if (!needValidate)
                    {
                        return null;
                    }
                    return propertyErrors;
                }

                else
                {
                    RemoveError(dataErrors, columnName);
                    return null;
                }
            }
        }

        private void RemoveError(Dictionary<string, string> dataErrors, string columnName)
        {
            if (dataErrors.Remove(columnName))
            {
                RaisePropertyChanged("IsValidated");
            }
        }

        private void AddError(Dictionary<string, string> dataErrors, string columnName, string errorInfo)
        {
            // A message already recorded for the property is not replaced, so the first message
            // stays until the property validates clean. IsValidated is raised only when the set of
            // keys changes.
            if (!dataErrors.ContainsKey(columnName))
            { 
                dataErrors.Add(columnName, errorInfo);
                RaisePropertyChanged("IsValidated");
            }
        }

        public string Error
        {
            get; set;
        }
    }
}
