/*
 * Card read event data: a card number and any exception, on top of the ClientInfo fields.
 */
using System;

namespace AlraTo.Client.Events
{
    public class CardReadEventArgs : Entities.ClientInfo
    {

        public string CardNumber { get; set; }
        public Exception Exception { get; set; }
    }
}
