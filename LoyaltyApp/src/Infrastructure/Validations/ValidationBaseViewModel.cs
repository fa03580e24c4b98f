/*
 * View model base that collects every public ValidatableObject<T> property at construction and
 * checks each one's GetValidationResult in Validate. If any check fails, it shows one error toast
 * and returns false. The toast shows the first failure's ErrorText, or a required-fields message
 * when nothing had a value.
 */
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using MelreVio.App.Content.ViewModels;
using LoyaltyApp.Infrastructure.Validations;
using LoyaltyApp.Localization;
using Newtonsoft.Json.Serialization;

namespace LoyaltyApp.Infrastructure.Validations
{
    public abstract class ValidationBaseViewModel : ContentPageViewModelBase
    {
        private List<PropertyInfo> _ValidationProperties;

        protected ValidationBaseViewModel()
        {
            // GetType() gives the runtime subclass, so properties declared in derived view models
            // are included; the list is built once.
            _ValidationProperties = GetType().GetProperties().Where(p => p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(ValidatableObject<>)).ToList();
        }

        public bool Validate()
        {
            var isValid = true;
            string errorText = string.Empty;

            // Becomes true once any property passes or a failing one has a non-empty Value; for
            // example, two empty failing fields give the required-fields message.
            bool hasValue = false;

            foreach (var validationProperty in _ValidationProperties)
            {
                var value = validationProperty.GetValue(this);
                // A null property value throws here, so every ValidatableObject property must be
                // assigned before Validate runs.
                var valueType = value.GetType();

                if ((bool)valueType.GetMethod("GetValidationResult").Invoke(value, null) == false)
                {
                    isValid = false;

                    if (!hasValue)
                    {
                        var valueText = GetPropertyValue(valueType, value, "Value");
                        hasValue = valueText != null && valueText.ToString() != string.Empty;
                    }

                    // Only the first failure's ErrorText is kept; later failures do not overwrite
                    // it.
                    if (string.IsNullOrEmpty(errorText))
                        errorText = (string)GetPropertyValue(valueType, value, "ErrorText");
                }
                else
                {
                    hasValue = true;
                }
            }

            if (!isValid)
            {
                if (!hasValue)
                    errorText = ResourceStrings.LoyaltyApp_RequiredFieldsCannotBeLeftBlank;
                ShowErrorToast(errorText);
            }
            return isValid;
        }

        private object GetPropertyValue(System.Type objType, object obj, string propertyName)
        {
            return objType.GetProperty(propertyName).GetValue(obj);
        }
    }
}
