/*
 * Extracts from EventIdData or AuthenticationData lists; the first overload's flag defaults to
 * false.
 */
using NCheck.Core.Model;
using System.Collections.Generic;

namespace NCheck.Core.Service
{
    public  interface IBiometricService
    {
        void Extract(List<EventIdData> bimetricData, bool bForErrol = false);
        void Extract(List<AuthenticationData> bimetricData);
    }

}
