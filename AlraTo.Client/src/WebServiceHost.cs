/*
 * Self-hosts a small WCF REST service at a fixed local base address. Start builds a ServiceHost
 * for RawDataService, adds a WebHttpBinding endpoint with WebHttpBehavior so that UriTemplate
 * attributes route HTTP requests, and opens the host. The service implementation only counts
 * uploaded bytes, writes strings to the console and returns fixed JSON objects.
 */
using System.IO;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Web;
using System;

namespace AlraTo.Client
{
    public class WebServiceHost
    {
        public void Start(string address)
        {
            // The base address is fixed here, and every UriTemplate in the contract is resolved
            // relative to it.
            string baseURL = "http://localhost:9999/iris-api/ef45";
            ServiceHost selfHost = new ServiceHost(typeof(RawDataService), new Uri(baseURL));
            var endpoint = selfHost.AddServiceEndpoint(typeof(IReceiveData), new WebHttpBinding(), "");
            // WebHttpBehavior applies the WebInvoke templates and JSON response formatting;
            // without it, requests would not be routed by UriTemplate.
            endpoint.Behaviors.Add(new WebHttpBehavior());
            // Open starts listening, and on Windows binding an HTTP address can need a URL
            // reservation or administrator rights.
            selfHost.Open();
            Console.WriteLine("Host opened");
        }

        /// <summary>
        /// Commute has no OperationContract attribute, so WCF does not expose it
        /// as an operation.
        /// </summary>
        [ServiceContract]
        public interface IReceiveData
        {
            // http://localhost:9999/iris-api/ef45/UploadFile/test.txt
            [OperationContract()]
            [WebInvoke(UriTemplate = "UploadFile/{fileName}")]
            void UploadFile(string fileName, Stream fileContents);

            /// <summary>
            /// Method is set to GET here; WebInvoke without a Method, as on UploadFile, defaults to
            /// POST.
            /// </summary>
            [OperationContract()]
            [WebInvoke(Method = "GET",
        UriTemplate = "/SimpleMethod",
            ResponseFormat = WebMessageFormat.Json)]
            TestJson SimpleMethod();

            /// <summary>
            /// param1 and param2 are bound from the query string by name, and a missing one arrives
            /// as null.
            /// </summary>
            [OperationContract()]
            [WebInvoke(Method = "GET",
                UriTemplate = "/somemethod?param1={param1}&param2={param2}",
                BodyStyle = WebMessageBodyStyle.Bare,
                ResponseFormat = WebMessageFormat.Json)]
            TestJson SomeMethod(string param1, string param2);

            [WebInvoke(UriTemplate = "/commute")]
            void Commute(string data);
        }

        /// <summary>
        /// Only members marked DataMember appear in the JSON response.
        /// </summary>
        [DataContract]
        public class TestJson
        {
            [DataMember]
            public bool Success { get; set; }

            [DataMember]
            public string Categories { get; set; }
        }

        public class RawDataService : IReceiveData
        {
            public void UploadFile(string fileName, Stream fileContents)
            {
                // Reads in 10,000-byte pieces until Read returns 0, only to count the bytes; the
                // content is discarded.
                byte[] buffer = new byte[10000];
                int bytesRead, totalRead = 0;
                do
                {
                    bytesRead = fileContents.Read(buffer, 0, buffer.Length);
                    totalRead += bytesRead;
                } while (bytesRead > 0);
                Console.WriteLine("Service: Received file {0} with {1} bytes", fileName, totalRead);
            }

            public TestJson SimpleMethod()
            {
                Console.WriteLine("The caller passed in ");
                return new TestJson { Success = true, Categories = "SimpleMethod" };
            }


            public TestJson SomeMethod(string param1, string param2)
            {
                // A null parameter concatenates as empty text, so the result never throws on
                // missing values.
                return new TestJson { Success = true, Categories = "SomeMethod" + param1 + param2 };
            }

            public void Commute(string data)
            {
                Console.WriteLine(data);
            }
        }
    }
}
