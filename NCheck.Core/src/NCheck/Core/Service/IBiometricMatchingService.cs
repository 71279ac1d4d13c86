/*
 * Matcher contract: AddTemplateToMatcher loads a person's authentication data,
 * RemoveTemplateInMatcher drops a person by id, both identify calls map one template to long ids,
 * and Verify compares two.
 */
using NCheck.Core.Model;
using System.Collections.Generic;

namespace NCheck.Core.Service
{
    public interface IBiometricMatchingService
    {
        void AddTemplateToMatcher(Person p, List<AuthenticationData> authenticationData);
        void RemoveTemplateInMatcher(long personId);
        List<long> Identify(byte[] template);
        bool Verify(byte[] template, byte[] templateOther);
        List<long> IdentifyForEnrollment(byte[] template);
        bool CanAssignAuthenticationData(AuthenticationData authenticationData);

    }

}
