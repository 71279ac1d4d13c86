/*
 * Embedded MQTTnet broker that starts and stops on attendance-state events from the Prism event
 * aggregator. It raises MessageReceived for every message a client publishes. Start and stop are
 * serialised: each one waits for the previous server task before scheduling its own, inside a lock
 * on the instance. _mqttServer holds the broker only once it has actually started and is cleared
 * after a stop, so InjectMessage does nothing while stopped.
 */
using Common.UI.EventAggregators;
using MQTTnet;
using MQTTnet.Internal;
using MQTTnet.Server;
using NCheck.Core.LoggerUtil;
using Prism.Ioc;
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace Common.UI.Domain
{
    public class MQTTServer
    {
        private static readonly ILogger Log = LoggerManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private Task _serverTask;

        private MqttServer _mqttServer = null;

        public event EventHandler<MsgRcvdArgs> MessageReceived;

        public MQTTServer() 
        {
            // The aggregator is resolved from the Prism container at construction, so the
            // container must be set up before an MQTTServer is created.
            var eventAggregator = ContainerLocator.Container.Resolve<Prism.Events.IEventAggregator>();

            eventAggregator?.GetEvent<AttendanceStateChangedEvent>()?.Subscribe(async (AttendanceState state) =>
            {
                await UpdateOnAttendanceStateChangeEvent(state);
            });
        }

        private async Task UpdateOnAttendanceStateChangeEvent(AttendanceState state)
        {
            try
            {
                // States other than START and STOP are ignored. Failures are logged here rather
                // than rethrown into the event publisher.
                switch (state)
                {
                    case AttendanceState.START:
                        await Start_Server();
                        break;
                    case AttendanceState.STOP:
                        await Stop_Server();
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.Error("Failed to update on attendance changed event");
                Log.Error(ex);
            }

            return;
        }

        public async Task Start_Server()
        {
            lock (this)
            {
                // WaitOne blocks the calling thread while the lock is held, so concurrent start
                // and stop calls queue on the lock until the running task ends.
                if (_serverTask != null)
                {
                    // A failed start or stop was thrown to its own caller; the next one only waits for it to end.
                    ((IAsyncResult)_serverTask).AsyncWaitHandle.WaitOne();
                }
                _serverTask = Task.Run(async () =>
                  {
                      // Starting while a broker already exists does nothing, so repeated START
                      // events do not create a second broker.
                      if (_mqttServer == null)
                      {
                          var mqttFactory = new MqttFactory();

                          // The broker listens on MQTTnet's default TCP endpoint with no other
                          // options set.
                          var mqttServerOptions = new MqttServerOptionsBuilder()
                                .WithDefaultEndpoint()
                                .Build();

                          var mqttServer = mqttFactory.CreateMqttServer(mqttServerOptions);

                          // The connect, disconnect and subscribe handlers only return a completed
                          // task.
                          mqttServer.ClientConnectedAsync += args =>
                          {
                              return CompletedTask.Instance;
                          };

                          mqttServer.ClientDisconnectedAsync += args =>
                          {
                              return CompletedTask.Instance;
                          };

                          mqttServer.ClientSubscribedTopicAsync += args =>
                          {
                              return CompletedTask.Instance;
                          };

                          // track client publish event 
                          mqttServer.InterceptingPublishAsync += args =>
                          {
                              // Every client publish passes through this interceptor, which raises
                              // MessageReceived with a copy of the payload and the topic. The args
                              // are left unchanged, so MQTTnet still handles the message.
                              MessageReceived?.Invoke(this, new MsgRcvdArgs() { Data = args.ApplicationMessage.PayloadSegment.ToArray(), Topic = args.ApplicationMessage.Topic });
                              return CompletedTask.Instance;
                          };

                          try
                          {
                              await mqttServer.StartAsync();
                          }
                          finally
                          {
                              // Only a broker that reports IsStarted is kept. After a failed
                              // StartAsync, _mqttServer stays null and the next start builds a new
                              // broker, while the exception still reaches the awaiting caller.
                              if (mqttServer.IsStarted) { _mqttServer = mqttServer; }
                          }
                      }
                      return;
                  });
            }
            // The await runs outside the lock, and exceptions from the start task surface here.
            await _serverTask;
        }

        public async Task Stop_Server()
        {
            lock (this)
            {
                if (_serverTask != null)
                {
                    // A failed start or stop was thrown to its own caller; the next one only waits for it to end.
                    ((IAsyncResult)_serverTask).AsyncWaitHandle.WaitOne();
                }

                _serverTask = Task.Run(async () =>
                {
                    if (_mqttServer != null)
                    {
                        try
                        {
                            await _mqttServer.StopAsync();
                        }
                        finally
                        {
                            // The field is cleared even if StopAsync throws, so a later start
                            // always creates a new broker.
                            _mqttServer = null;
                        }
                    }
                    return;
                });
            }
            await _serverTask;

        }

        public void InjectMessage(string topic, string message)
        {
            // While no broker is running the message is dropped; otherwise the string payload is
            // encoded by the MQTTnet builder.
            if(_mqttServer != null)
            {
                _mqttServer.InjectApplicationMessage(
                    new InjectedMqttApplicationMessage(new MqttApplicationMessageBuilder()
                                             .WithTopic(topic)
                                             .WithPayload(message)
                                             .Build()));
            }        
        }

        /// <summary>
        /// Carries the raw payload bytes and the topic of one message. MQTTClient also uses it for
        /// its event.
        /// </summary>
        public class MsgRcvdArgs : EventArgs
        {
            public byte[] Data;
            public string Topic;
        }
    }
}
