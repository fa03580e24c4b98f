/*
 * Loads the departments for a solution and picks the selected one. It uses the Guid stored in
 * application properties if that department is still listed, otherwise the first department. The
 * choice is sent as an analytics dimension, and ToCurrency uses its culture. Save writes the
 * choice back under the same key that Initialize reads.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using LoyaltyApp.Infrastructure.Analytics;
using LoyaltyApp.Infrastructure.Services.Department;
using LoyaltyApp.Infrastructure.Services.LoyaltyAppSetup;
using TinyIoC;
using Xamarin.Forms;

namespace LoyaltyApp.Infrastructure.Session
{
    public class DepartmentSession
    {
        /// <summary>
        /// Initialize and Save both use this key, so changing it loses the stored selections.
        /// </summary>
        public static string LOYALTY_APP_SELECTED_DEPARTMENT_KEY = "LoyaltyAppDepartment";

        public System.Action OnDepartmentChanged;
        
        public List<LoyaltyAppDepartmentModel> Departments { get; set; }

        public LoyaltyAppDepartmentModel SelectedDepartment { get; set; }

        public async Task Initialize(int solutionId, Dictionary<GADimensionType, int> dimensions)
        {
            await TinyIoCContainer.Current.Resolve<ILoyaltyAppDepartmentService>().GetDepartments(solutionId, departments =>
            {
                if (departments != null)
                {
                    // Cleared before the lookup, so a selection from an earlier list cannot
                    // survive when its Guid is no longer present.
                    this.SelectedDepartment = null;

                    this.Departments = new List<LoyaltyAppDepartmentModel>(departments);

                    if (Application.Current.Properties.ContainsKey(LOYALTY_APP_SELECTED_DEPARTMENT_KEY))
                    {
                        // A value that does not parse, or a Guid that matches no department, falls
                        // through to the first department. An empty list leaves the selection
                        // null.
                        if (System.Guid.TryParse(Application.Current.Properties[LOYALTY_APP_SELECTED_DEPARTMENT_KEY].ToString(), out System.Guid departmentGuid))
                        {
                            this.SelectedDepartment = this.Departments.FirstOrDefault(x => x.Guid == departmentGuid);
                        }
                    }

                    if (this.SelectedDepartment == null)
                    {
                        this.SelectedDepartment = this.Departments.FirstOrDefault();
                    }

                    // Sent only when a Department index exists and a department is selected. For
                    // example, {Department: 3} results in SetCustomDimension(3, name).
                    if ((dimensions?.ContainsKey(GADimensionType.Department) ?? false)
                        && this.SelectedDepartment != null)
                    {
                        TinyIoCContainer.Current.Resolve<IAnalyticsService>().SetCustomDimension(dimensions[GADimensionType.Department], this.SelectedDepartment.Name);
                    }

                    OnDepartmentChanged?.Invoke();
                }
            });
        }

        public string ToCurrency(decimal amount)
        {
            // A missing department or culture name falls back to the default culture.
            CultureInfo culture = GetCulture(this.SelectedDepartment?.CultureName);
            return amount.ToString("c", culture);
        }

        private CultureInfo GetCulture(string name)
        {
            if (!string.IsNullOrEmpty(name))
            {
                // The match ignores case, so "en-us" finds "en-US". An unknown name returns null
                // and falls through to the default.
                var culture = CultureInfo.GetCultures(CultureTypes.AllCultures).Where(x => x.Name.Equals(name, System.StringComparison.OrdinalIgnoreCase)).FirstOrDefault();

                if (culture != null)
                {
                    return culture;
                }
            }

            return new CultureInfo("da-DK"); 
        }

        public async Task Save()
        {
            // Requires a selected department. With none, reading its Guid throws before anything
            // is saved.
            Application.Current.Properties[LOYALTY_APP_SELECTED_DEPARTMENT_KEY] = SelectedDepartment.Guid.ToString();
            await Application.Current.SavePropertiesAsync();
        }
    }
}
