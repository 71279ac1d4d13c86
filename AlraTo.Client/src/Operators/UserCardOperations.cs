/*
 * Reads, adds and deletes the cards assigned to one user, identified by uuid. Public UserCard
 * objects are converted to and from UserCardData packets field by field. Calls go through the
 * locking connection's Client with its LockUID, and failures are routed to HandleException. The
 * one exception is a rejected add whose protocol error mentions 409: it becomes a duplicate-card
 * error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;

using AlraTo.Client.Packets;
using AlraTo.Client.Entities;

namespace AlraTo.Client.Operators
{
    class UserCardOperations : OperationsBase
    {
        public UserCardOperations(DeviceLockingConnection emaLockingConnection)
        {
            this._umxLockingConnection = emaLockingConnection;
        }

        public List<UserCard> GetUserCards(string uuid)
        {
            // The list exists before the try block, so callers always receive a list. It stays
            // empty when the device returns nothing or a failure is handled without rethrowing.
            var cardList = new List<UserCard>();
            try
            {
                CheckConnection();
                UserCardDatas cards = this._umxLockingConnection.Client.GetUserCards(this._umxLockingConnection.LockUID, uuid);
                // A null response or a null cards list both yield an empty result instead of an
                // exception.
                if (cards != null && cards.cards != null)
                {
                    foreach (UserCardData data in cards.cards)
                    {
                        cardList.Add(ConvertUserCardData(data));
                    }

                }
            }
            catch (Exception e)
            {
                this._umxLockingConnection.HandleException(e);
            }

            return cardList;
        }

        public void AddUserCards(string uuid, List<UserCard> cards)
        {
            // The packet is built before the try block. A null cards argument therefore throws
            // here directly and never reaches HandleException.
            var cardDatas = new UserCardDatas();
            cardDatas.UserID =uuid;
            cardDatas.cards = new List<UserCardData>();
            foreach (UserCard card in cards)
            {
                cardDatas.cards.Add(new UserCardData() { SubID = card.SubID, Card = card.Card, Remark = card.Remark });
            }
            try
            {
                CheckConnection();
                this._umxLockingConnection.Client.AddUserCards(this._umxLockingConnection.LockUID, cardDatas);
            }
            catch (ProtocolException pe)
            {
                // A ProtocolException whose message text contains "409" is thrown to the caller as
                // DeviceInvalidOperationException. Other protocol errors go to HandleException
                // like any other failure.
                if (pe.Message.Contains("409")) {
                    throw new DeviceInvalidOperationException("This card is already registered");
                }
                else
                    this._umxLockingConnection.HandleException(pe);
            }
            catch (Exception e)
            {
                this._umxLockingConnection.HandleException(e);
            }
        }

        public void DeleteUserCards(string uuid)
        {
            try
            {
                CheckConnection();
                this._umxLockingConnection.Client.DeleteUserCards(this._umxLockingConnection.LockUID, uuid);
            }
            catch (Exception e)
            {
                this._umxLockingConnection.HandleException(e);
            }
        }

        /// <summary>
        /// Copies SubID, Card and Remark one to one, the reverse of the mapping used in
        /// AddUserCards.
        /// </summary>
        private UserCard ConvertUserCardData(UserCardData data)
        {
            UserCard card = new UserCard();
            card.SubID = data.SubID;
            card.Card = data.Card;
            card.Remark = data.Remark;
            return card;
        }
    }
}
