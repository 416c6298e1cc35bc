/*
 * Filters and redacts access events by division. An event whose device lies in a division the
 * caller was not granted is dropped entirely. In the events it keeps, company, credential holder
 * and credential fields are overwritten with sixteen X characters when their division is not
 * granted. A null grant list counts as no grants, a null division id counts as granted, and ids
 * are compared case-insensitively. Fields that are null or empty are left as they are.
 */
using System;
using System.Linq;
using Ixdalin.MapView.Api.Models;

namespace Ixdalin.MapView.Api.Application.Services
{
    internal class EventMasker : IEventMasker
    {
        private static readonly string _maskedValue = new string('X', 16);

        public AccessEvent MaskContent(AccessEvent accessEvent, string[] grantedDivisionIds)
        {
            grantedDivisionIds ??= Array.Empty<string>();

            // The edits below target the object returned by Copy, not the accessEvent parameter.
            var maskedEvent = AccessEvent.Copy(accessEvent);
            if (NotGrantedForDivision(maskedEvent.DeviceDivisionId))
                return null;
            // && binds tighter than ||, so company data is hidden when its own division is denied,
            // or when it has no division and the holder's division is denied. This check reads the
            // holder division before the block below overwrites it.
            if (NotGrantedForDivision(maskedEvent.CompanyDivisionId) || String.IsNullOrEmpty(maskedEvent.CompanyDivisionId) &&
                NotGrantedForDivision(maskedEvent.CredentialHolderDivisionId))
            {
                if (!String.IsNullOrEmpty(maskedEvent.CompanyDivisionId))
                    maskedEvent.CompanyDivisionId = _maskedValue;
                if (!String.IsNullOrEmpty(maskedEvent.CompanyName))
                    maskedEvent.CompanyName = _maskedValue;
            }

            if (NotGrantedForDivision(maskedEvent.CredentialHolderDivisionId))
            {
                if (!String.IsNullOrEmpty(maskedEvent.CredentialHolderId))
                    maskedEvent.CredentialHolderId = _maskedValue;
                if (!String.IsNullOrEmpty(maskedEvent.CredentialHolderLastName))
                    maskedEvent.CredentialHolderLastName = _maskedValue;
                if (!String.IsNullOrEmpty(maskedEvent.CredentialHolderFirstName))
                    maskedEvent.CredentialHolderFirstName = _maskedValue;
                if (!String.IsNullOrEmpty(maskedEvent.CredentialHolderDivisionId))
                    maskedEvent.CredentialHolderDivisionId = _maskedValue;
                if (!String.IsNullOrEmpty(maskedEvent.Department))
                    maskedEvent.Department = _maskedValue;
            }

            if (NotGrantedForDivision(maskedEvent.CredentialDivisionId))
            {
                if (!String.IsNullOrEmpty(maskedEvent.CredentialNumber))
                    maskedEvent.CredentialNumber = _maskedValue;
                if (!String.IsNullOrEmpty(maskedEvent.CredentialDivisionId))
                    maskedEvent.CredentialDivisionId = _maskedValue;
            }

            return maskedEvent;

            bool NotGrantedForDivision(string divisionId) => divisionId is not null &&
                !grantedDivisionIds.Contains(divisionId, StringComparer.OrdinalIgnoreCase);
        }
    }
}
