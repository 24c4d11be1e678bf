/*
 * Holds the result of an authorization, and its constructor sets defaults that describe an
 * unknown, unconfirmed user with no permissions.
 */
using System.Collections.Generic;
using TELTALIA.Models;
using System;

public class AuthorizationResponseData
{
    public int UserId;
    public bool AccountConfirmed;
    public UserPermission Permission;
    public ApplicationType AppVersion;
    public int DebugMode;
    public DateTime? ExpirationDate;
    public List<MemberInOrganisation> Organisations { get; set; }
    public List<SponsorImage> GlobalSponsorImages { get; set; }

    /// <summary>
    /// UserId -1 and Permission None mark that no user is authorized yet. The two lists are not
    /// created here and stay null until they are assigned.
    /// </summary>
    public AuthorizationResponseData()
    {
        UserId = -1;
        AccountConfirmed = false;
        Permission = UserPermission.None;
        AppVersion = ApplicationType.Player;
        DebugMode = 0;
    }
}
