/*
 * Polls ControlOperations.GetCard every half second on a BackgroundWorker thread, taking the
 * timeout in seconds as the worker argument. FMX clients keep polling and raise CardReadingEvent
 * for each non-empty card. Other client types stop at the first card with Result true and leave
 * the card in CardReadCompletedEventArgs. Cancellation, timeout or three failed reads in a row end
 * the loop with Result false.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using AlraTo.Client.Enums;
using AlraTo.Client.Operators;

namespace AlraTo.Client {
    internal class CardThread : BackgroundWorker {

		private ClientType _clientType;
		private string _cardReadCompletedEventArgs;
		private int _retryCount;

		internal delegate void CardReadingEventHandler ( string card );
        internal event CardReadingEventHandler CardReadingEvent;
        private ControlOperations _controlOperations;

		internal delegate void TimeOutEventHandler();
        internal event TimeOutEventHandler TimeOutEvent;

        internal CardThread( ControlOperations controlOperations, ClientType type ) {
            _controlOperations = controlOperations;
            _clientType = type;
            DoWork += _backgroundWorker_DoWork;
        }

		private void _backgroundWorker_DoWork( object sender, DoWorkEventArgs e ) {
			var w = sender as BackgroundWorker;

			// The argument must be a boxed double, or the unboxing cast throws; zero or less turns
			// off the timeout check below.
			TimeSpan timeOut = TimeSpan.FromSeconds( (double) e.Argument );
			Stopwatch timer = Stopwatch.StartNew();
			_retryCount = 0;

			while ( !w.CancellationPending ) {
                try {
					string card = _controlOperations.GetCard();
					if (card != "") {
						_cardReadCompletedEventArgs = card;
						if (_clientType == ClientType.FMX) {
							if (CardReadingEvent != null)
								CardReadingEvent(card);
						} else { 
							e.Result = (object) true;
							return;
						}
					}

					_retryCount = 0;
				}
                catch (Exception) {
                    // The counter is reset after every successful read, so only consecutive
                    // failures count: the first two raise it to 1 and 2, and the third sees 2 and
                    // throws out of DoWork.
                    if(_retryCount > 1) {
						e.Cancel = true;
						e.Result = (object) false;
						throw new Exception("The card cannot be read from the device.");
					}
					else {
						_retryCount++;
					}
                }
				Thread.Sleep( 500 );
				
				if ( timeOut.TotalSeconds > 0 && timer.Elapsed > timeOut ) {
					e.Result = (object) false;
					TimeOutEvent();
					return;
				}
			}
			e.Result = (object) false;
			e.Cancel = true;
		}

		internal string CardReadCompletedEventArgs {
			get { return _cardReadCompletedEventArgs; }
		}
    }
}
