/*
 * Lists and deletes the match records stored for a lock through the shared
 * DeviceLockingConnection. Each call checks the connection first and passes failures to
 * HandleException. ClearMatchData reads the current set once and then deletes each record by its
 * EncounterId through DeleteMatchData.
 */
using System;
using AlraTo.Client.Entities;
using AlraTo.Client.Packets;

namespace AlraTo.Client.Operators
{
    internal class MatchOperations : OperationsBase
    {

        public MatchOperations(DeviceLockingConnection emaLockingConnection)
        {
            _umxLockingConnection = emaLockingConnection;
        }

        /// <summary>
        /// Returns the raw packet, not converted entities. The result is null if a failure is
        /// passed to HandleException and that call returns.
        /// </summary>
        public CommonCollectionResponseData<MatchData> GetMatchData()
        {
            CommonCollectionResponseData<MatchData> matchDatas = null;
            try
            {
                CheckConnection();

                matchDatas = _umxLockingConnection.Client.GetMatchData(_umxLockingConnection.LockUID);
            }
            catch (Exception exception)
            {
                _umxLockingConnection.HandleException(exception);
            }
            return matchDatas;
        }


        public void DeleteMatchData(string encounterId)
        {
            try
            {
                CheckConnection();
                _umxLockingConnection.Client.DeleteMatchData(_umxLockingConnection.LockUID, encounterId);
            }
            catch (Exception exception)
            {
                _umxLockingConnection.HandleException(exception);
            }
        }

        public void ClearMatchData()
        {
            CommonCollectionResponseData<MatchData> matchDatas = null;
            try
            {
                CheckConnection();

                matchDatas = _umxLockingConnection.Client.GetMatchData(_umxLockingConnection.LockUID);
                // Each DeleteMatchData call has its own try. If HandleException returns after one
                // delete fails, the loop goes on with the next record.
                if (matchDatas != null && matchDatas.Items != null && matchDatas.Items.Length > 0)
                {
                    foreach(MatchData matchData in matchDatas.Items)
                    {
                        DeleteMatchData(matchData.EncounterId);
                    }
                }
            }
            catch (Exception exception)
            {
                _umxLockingConnection.HandleException(exception);
            }
        }
    }
}
