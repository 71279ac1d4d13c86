using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using BiometricSupport;
using BiometricSupport.Service;
using BiometricSupport.util;
using Common.UI.EventAggregators;
using NCheck.Core.Model;
using NCheck.Core.Service;
using Prism.Events;
using Prism.Ioc;
using Prism.Regions;
using Prism.Unity;
using Xunit;

namespace Program.Tests
{
    [Collection("ContainerLocator")]
    public class BiometricTests
    {
        private readonly UnityContainerExtension _container = new UnityContainerExtension();
        private readonly IEventAggregator _events = new EventAggregator();

        public BiometricTests()
        {
            var settings = new NCheckSettings("BiometricTests");
            settings.Settings.RegistrationInfo = new RegistrationInfo { DatabaseId = Guid.NewGuid().ToString() };
            _container.RegisterInstance<INCheckSettings>(settings);
            _container.RegisterInstance<IEventAggregator>(_events);
            ContainerLocator.SetContainerExtension(() => _container);
            new BiometricSupportModule(null).RegisterTypes(_container);
        }

        // Clearly different pictures: grey rising left to right, top to bottom, or in squares.
        private static byte[] Picture(int pattern, int brightness = 0)
        {
            using (var bitmap = new Bitmap(64, 64))
            using (var stream = new MemoryStream())
            {
                for (int y = 0; y < 64; y++)
                    for (int x = 0; x < 64; x++)
                    {
                        int grey = pattern == 0 ? x * 3 : pattern == 1 ? y * 3 : ((x / 16 + y / 16) % 2) * 190;
                        grey = Math.Min(255, grey + brightness);
                        bitmap.SetPixel(x, y, Color.FromArgb(grey, grey, grey));
                    }
                bitmap.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }

        private byte[] Template(byte[] image, BiometricType modality = BiometricType.FACE)
        {
            var data = new List<AuthenticationData> { new AuthenticationData { Image = image, Modality = modality } };
            _container.Resolve<IBiometricService>().Extract(data);
            return data[0].Template;
        }

        private static Person Person(long id, byte[] template, bool deleted = false)
        {
            var person = new Person { PersonID = id, AuthenticationData = new List<AuthenticationData>() };
            person.AuthenticationData.Add(new AuthenticationData { AuthenticationDataID = id * 10, PersonID = id, Person = person, Modality = BiometricType.FACE, Template = template, IsDeleted = deleted });
            return person;
        }

        private void Respond<T>(NCheckOperation operation, T value)
        {
            _events.GetEvent<NCheckDataServiceResponseEvent>().Publish(new NCheckDataServicePayload
            {
                Operation = operation,
                Response = new NCheckResponse<T> { StatusCode = NCheckResponseStatus.SUCCESS, ReturnValue = value }
            });
        }

        // The matching service as the module registers it, after the terminal has logged in and the
        // data service has answered its request for all persons with the two given ones.
        private IBiometricMatchingService MatcherWith(params Person[] persons)
        {
            var service = _container.Resolve<IBiometricMatchingService>("BiometricMatchingService");
            var requests = new List<NCheckOperation>();
            _events.GetEvent<NCheckDataServiceRequestEvent>().Subscribe(x => requests.Add(x.Operation));
            _events.GetEvent<NCheckStateChangedEvent>().Publish(NCheckState.START_ATTENDANCE);
            Assert.Equal(NCheckOperation.GetAllPersons, Assert.Single(requests));
            Respond(NCheckOperation.GetAllPersons, persons.ToList());
            return service;
        }

        [Fact]
        public void ExtractsFaceFingerAndIrisTemplates()
        {
            foreach (var modality in new[] { BiometricType.FACE, BiometricType.FINGER, BiometricType.IRIS })
                Assert.NotEmpty(Template(Picture(0), modality));
            Assert.Same(_container.Resolve<IBiometricMatchingService>("BiometricMatchingService"), _container.Resolve<IBiometricMatchingService>("BiometricMatchingService"));
        }

        [Fact]
        public void IdentifiesAnEnrolledPersonAndNoUnknownOne()
        {
            // A person without biometric data in the answer does not stop the others from being loaded.
            var service = MatcherWith(new Person { PersonID = 3 }, Person(1, Template(Picture(0))), Person(2, Template(Picture(1))));

            Assert.Equal(new List<long> { 1 }, service.Identify(Template(Picture(0))));
            Assert.Equal(new List<long> { 2 }, service.Identify(Template(Picture(1))));
            Assert.Empty(service.Identify(Template(Picture(2))));
            // A best match above the lower score kept for close second matches, but below the recognition accuracy, identifies no one.
            ((BiometricMatchingService)service).RecognitionAccuracy = 600;
            Assert.Empty(service.Identify(Template(Picture(0, brightness: 4))));
        }

        [Fact]
        public void VerifiesOneToOneAndRefusesAnEnrolmentMatchingSomeoneElse()
        {
            var service = MatcherWith(Person(1, Template(Picture(0))), Person(2, Template(Picture(1))));

            Assert.True(service.Verify(Template(Picture(0)), Template(Picture(0))));
            Assert.False(service.Verify(Template(Picture(0)), Template(Picture(1))));
            Assert.False(service.CanAssignAuthenticationData(new AuthenticationData { PersonID = 2, Template = Template(Picture(0)) }));
            Assert.True(service.CanAssignAuthenticationData(new AuthenticationData { PersonID = 1, Template = Template(Picture(0)) }));
            Assert.True(service.CanAssignAuthenticationData(new AuthenticationData { PersonID = 3, Template = Template(Picture(2)) }));
            // A template the matcher cannot read is not checked for duplicates, so it is not assigned.
            Assert.False(service.CanAssignAuthenticationData(new AuthenticationData { PersonID = 3, Template = new byte[] { 1, 2, 3 } }));
        }

        [Fact]
        public void MatcherFollowsAddedFetchedAndDeletedPersons()
        {
            var service = MatcherWith(Person(1, Template(Picture(0))));
            var squares = Template(Picture(2));

            Respond(NCheckOperation.ADD_USER, Person(3, squares));
            Assert.Equal(new List<long> { 3 }, service.Identify(squares));

            Respond(NCheckOperation.GET_PERSON, Person(3, squares));
            Assert.Equal(new List<long> { 3 }, service.Identify(squares));

            Respond(NCheckOperation.EDIT_USER, new List<Person> { Person(3, squares, deleted: true) });
            Assert.Empty(service.Identify(squares));
            Assert.Equal(new List<long> { 1 }, service.Identify(Template(Picture(0))));
        }

        [Fact]
        public void TemplateMatcherIdentifiesOnlyAboveTheScoreItIsGiven()
        {
            var matcher = new TemplateMatcher();
            matcher.AddTemplate(7, Template(Picture(0)));
            var brighter = Template(Picture(0, brightness: 4));

            Assert.Equal(new[] { 7 }, matcher.Identify(brighter, 48, out _, out _).Keys);
            Assert.Empty(matcher.Identify(brighter, 900, out _, out _));
        }

        [Fact]
        public void AnIdentificationsThresholdIsNotLeftForTheNextVerification()
        {
            var matcher = new TemplateMatcher();
            var template = Template(Picture(0));
            var brighter = Template(Picture(0, brightness: 4));
            matcher.AddTemplate(7, template);
            var score = matcher.GetMatchingScore(template, brighter);
            Assert.True(score > 0);

            Assert.Empty(matcher.Identify(brighter, score + 1, out _, out _));
            Assert.Equal(score, matcher.GetMatchingScore(template, brighter));
            Assert.Equal(new[] { 7 }, matcher.Identify(brighter, score, out _, out _).Keys);
        }
    }
}
