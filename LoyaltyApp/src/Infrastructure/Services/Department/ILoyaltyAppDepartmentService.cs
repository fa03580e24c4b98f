/*
 * Delivers a solution's departments through a callback instead of returning them from the task.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LoyaltyApp.Infrastructure.Services.Department
{
    public interface ILoyaltyAppDepartmentService
    {
        Task GetDepartments(int solutionId, Action<IList<LoyaltyAppDepartmentModel>> resultMethod);
    }
}
