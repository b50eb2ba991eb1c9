// Stand-in for the vendor SDK namespace PowersoftSDK.WebSDK.OEM.Models (sign-in), which can't be had: only the members this project calls.
using System;
using System.Collections.Generic;
using PowersoftSDK.WebSDK.OEM.Enums;
using PowersoftSDK.WebSDK.OEM.Models.CompaniesAggregations;

namespace PowersoftSDK.WebSDK.OEM.Models;

// The workspace the signed-in user works in: the user's role in a company, and the OEM company it builds for.
public class OemWorkspace
{
    public BusinessCompanyUserRole CompanyUserRole { get; set; }
    public OEMCompany OemCompany { get; set; }
}

public class OEMCompany
{
    public Guid CompanyId { get; set; }
    public string ManufacturerCode { get; set; }
    public string ManufacturerCodeDisplayed { get; set; }
    public List<UserOptions> Options { get; set; } = new();

    public bool IsOptionEnabled(UserOptions option) => Options.Contains(option);
}

public class BusinessCompany
{
    public string CompanyName { get; set; }
}
