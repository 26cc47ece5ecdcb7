/*
 * Checks three configuration pieces. The startable facility starts components after their
 * dependencies and stops them in reverse order. The rollback proxy lets handlers refuse a setting
 * change and undoes a change whose save fails. Type converters read and write server addresses and
 * market-and-string lists. The startable test records calls in a static log, so it clears the log
 * first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TypeDescriptor = System.ComponentModel.TypeDescriptor;
using Castle.MicroKernel.Registration;
using Castle.Windsor;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Custom;
using Jalvivex.Config.Enums;
using Jalvivex.Config.Reader.Impl.Base;
using Jalvivex.Config.Reader.Impl.Inpc;
using Jalvivex.Config.StartableFacility;
using Xunit;

namespace Jalvivex.Tests.Config
{
	public class ConfigTests
	{
		/// <summary>
		/// Static so that components created by the container can write to it; for that reason it
		/// is cleared at the start of the test.
		/// </summary>
		public static readonly List<string> Log = new List<string>();

		public class Feed
		{
			public void Start() => Log.Add("feed started");
			public void Stop() => Log.Add("feed stopped");
		}

		public class Service
		{
			public Service(Feed feed) => Log.Add("service created");
			public void Start() => Log.Add("service started");
			public void Stop() => Log.Add("service stopped");
		}

		[Fact]
		public void StartableFacilityStartsDependenciesFirstAndStopsOnDispose()
		{
			Log.Clear();
			var container = new WindsorContainer();
			// DeferredStart waits until installation has finished, so the feed registered by
			// InstallTransport is started before the service that needs it is created.
			container.AddFacility<OrderedDependenciesFriendlyStartableFacility>(f => f.DeferredStart());
			container.Install(new TestInstaller());
			Assert.Equal(new[] { "feed started", "service created", "service started" }, Log);

			container.Dispose();
			// Dispose stops in reverse order of starting: the dependent service goes before its
			// feed.
			Assert.Equal(new[] { "service stopped", "feed stopped" }, Log.Skip(3));
		}

		private class TestInstaller : UniversalInstaller
		{
			protected override void InstallCore(IWindsorContainer container) =>
				container.Register(Component.For<Service>().StartUsingMethod(s => s.Start()).StopUsingMethod(s => s.Stop));

			protected override void InstallTransport(IWindsorContainer container) =>
				container.Register(Component.For<Feed>().StartUsingMethod(f => f.Start).StopUsingMethod(f => f.Stop()));

			/// <summary>
			/// Registers nothing; the test needs only the components of the two other parts.
			/// </summary>
			protected override void InstallStorage(IWindsorContainer container) { }
		}

		public abstract class PortSettings : ReaderWriterBase
		{
			/// <summary>
			/// The writer is saved after each accepted change.
			/// </summary>
			protected PortSettings(ISavable writer) : base(writer) { }
			public virtual int Port { get; set; }
		}

		private class CountingWriter : ISavable
		{
			/// <summary>
			/// Saves counts successful saves; setting Fail makes the next save throw, so the
			/// rollback path runs.
			/// </summary>
			public int Saves;
			public bool Fail;
			public void Save() { if (Fail) throw new InvalidOperationException("disk full"); Saves++; }
		}

		[Fact]
		public void RollbackInterceptorRefusesRejectedChangesAndUndoesFailedSaves()
		{
			var writer = new CountingWriter();
			var settings = InpcRollbackProxyCreator.Instance.Create<PortSettings>(writer);
			var changed = new List<string>();
			settings.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
			settings.PropertyChangingEx += (s, e) =>
			{
				// Vetoes any negative port with a reason, which becomes the exception's message.
				if ((int)e.NewValue < 0) { e.AllowChange = false; e.RejectReason = "negative"; }
			};

			settings.Port = 34000;
			Assert.Equal(34000, settings.Port);
			Assert.Equal(1, writer.Saves);
			Assert.Equal(new[] { "Port" }, changed);

			// A refused change keeps the old value and raises no PropertyChanged.
			var refused = Assert.Throws<PropertyChangeFailedException>(() => settings.Port = -1);
			Assert.Equal("negative", refused.Message);
			Assert.Equal(34000, settings.Port);

			// A save that throws is undone: the value returns to 34000, and no second change
			// notice is raised.
			writer.Fail = true;
			Assert.Throws<PropertyChangeFailedException>(() => settings.Port = 1);
			Assert.Equal(34000, settings.Port);
			Assert.Single(changed);
		}

		[Fact]
		public void ConvertersReadTheTextForms()
		{
			var address = (ServerAddress)TypeDescriptor.GetConverter(typeof(ServerAddress)).ConvertFromInvariantString("127.0.0.1:34000");
			Assert.Equal("127.0.0.1", address.Host);
			Assert.Equal(34000, address.Port);

			// Entries are split on semicolons and a space after one is accepted; converting back
			// writes them without spaces.
			var list = (EnumAndStringList)TypeDescriptor.GetConverter(typeof(EnumAndStringList)).ConvertFromInvariantString("USMARKET:ARCA; UTEX:MAIN");
			Assert.Equal(MajorMarkets.USMARKET, list[0].Market);
			Assert.Equal("ARCA", list[0].String);
			Assert.Equal(MajorMarkets.UTEX, list[1].Market);
			Assert.Equal("USMARKET:ARCA;UTEX:MAIN", TypeDescriptor.GetConverter(typeof(EnumAndStringList)).ConvertToInvariantString(list));
		}
	}
}
