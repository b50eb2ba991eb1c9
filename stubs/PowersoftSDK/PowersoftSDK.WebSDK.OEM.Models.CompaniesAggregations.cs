// Stand-in for the vendor SDK namespace PowersoftSDK.WebSDK.OEM.Models.CompaniesAggregations (sign-in), which can't be had: only the members this project calls.
namespace PowersoftSDK.WebSDK.OEM.Models.CompaniesAggregations;

public class BusinessCompanyUserRole
{
    public BusinessCompany BusinessCompany { get; set; }
    public System.Guid UserId { get; set; }
}
