using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using ATL;
using VALTAVO.Communication;
using Xunit;

namespace VALTAVO.Tests
{
	public class CommunicationTests
	{
		[Fact]
		public void LampsShowEveryUnitReady()
		{
			VALTAVOMain main = Ui.Start();
			try
			{
				Assert.True(Ui.Pump(() => Array.TrueForAll(new[] { "IIS1", "IIS2", "SDS1", "SDS2", "EDS" }, u => Ui.Lamp(main, u) == "READY"), 10000));
			}
			finally
			{
				Ui.Stop(main);
			}
		}

		[Fact]
		public void SwitchedOffUnitTimesOutWhilePollingGoesOn()
		{
			VALTAVOMain main = Ui.Start("EDS");
			try
			{
				Assert.True(Ui.Pump(() => Ui.Lamp(main, "EDS") == "NO ANSWER", 10000));
				Label iis1 = Ui.Find<Label>(Ui.Field<Form>(main, "mMainMenu"), "lamp_IIS1");
				iis1.Text = "----";
				Assert.True(Ui.Pump(() => iis1.Text == "READY", 10000));
				Assert.Equal("NO ANSWER", Ui.Lamp(main, "EDS"));
			}
			finally
			{
				Ui.Stop(main);
			}
		}

		[Fact]
		public void UnitIdListsEachUnitsIdInputsAndOutputs()
		{
			VALTAVOMain main = Ui.Start();
			try
			{
				main.ActivateChild(Child.Monitoring);
				ListBox list = Ui.Find<ListBox>(Ui.Field<Form>(main, "mMonitoring"), "listBox_Unit");
				Assert.True(Ui.Pump(() => ((string)list.Items[4]).Contains("17"), 15000));
				Assert.Matches(@"^SDS1\s+13\s+0F33\s+00A3$", (string)list.Items[2]);
			}
			finally
			{
				Ui.Stop(main);
			}
		}
	}

	/// <summary>
	/// The protocol layer on its own, with a handler that keeps what it is given.
	/// </summary>
	public unsafe class ProtocolTests : IDisposable
	{
		readonly BlockingCollection<byte[]> answers = new BlockingCollection<byte[]>();
		readonly ResponseDelegate handler;
		readonly CZComManage* com;

		public ProtocolTests()
		{
			handler = rsp =>
			{
				byte[] a = new byte[4 + rsp->length];
				a[0] = (byte)rsp->unit;
				a[1] = (byte)rsp->command;
				a[2] = (byte)rsp->status;
				a[3] = (byte)rsp->length;
				for (int i = 0; i < rsp->length; i++)
					a[4 + i] = rsp->data[i];
				answers.Add(a);
			};
			com = Module.ConstructComManage(handler);
		}

		public void Dispose()
		{
			Module.DestroyComManage(com);
			Module.delete(com);
			Environment.SetEnvironmentVariable("LDV_UNITS_OFF", null);
		}

		bool Send(int unit, int command, byte[] data = null)
		{
			_tCOM_REQUEST_PARAM request = new _tCOM_REQUEST_PARAM();
			request.unit = unit;
			request.command = command;
			request.length = data == null ? 0 : data.Length;
			for (int i = 0; i < request.length; i++)
				request.data[i] = data[i];
			return Module.SendRequest(com, &request);
		}

		byte[] Next(int milliseconds = 3000)
		{
			byte[] a;
			Assert.True(answers.TryTake(out a, milliseconds), "no answer");
			return a;
		}

		[Fact]
		public void FramesWithStatusOneComeBeforeTheFinalOneAndEndTheRequest()
		{
			Assert.True(Send(3, 3));
			byte[] first = Next(), last = Next();
			Assert.Equal(new byte[] { 3, 3, 1, 36 }, new[] { first[0], first[1], first[2], first[3] });
			Assert.Equal(new byte[] { 3, 3, 0, 36 }, new[] { last[0], last[1], last[2], last[3] });
			Assert.StartsWith("SDS1-B", System.Text.Encoding.ASCII.GetString(last, 4, 36));
			// The final frame ended the request: no timeout follows.
			Assert.False(answers.TryTake(out first, 1500));
		}

		[Fact]
		public void NoAnswerGivesATimeoutAndUnknownCommandsAreNotSent()
		{
			Environment.SetEnvironmentVariable("LDV_UNITS_OFF", "EDS");
			DateTime sent = DateTime.Now;
			Assert.True(Send(7, 1));
			byte[] a = Next();
			Assert.Equal(new byte[] { 7, 1, 0x80, 0 }, a);
			Assert.True(DateTime.Now - sent >= TimeSpan.FromMilliseconds(900));
			Assert.False(Send(1, 9));
		}

		[Fact]
		public void DownloadSequenceSendsTheImageFrameByFrameWithTheTimeoutOfEachPhase()
		{
			VALTAVOMain.pApp = Module.ConstructApp((CPTEApp*)Module.@new(72));
			byte[] image = new byte[450];
			for (int i = 0; i < image.Length; i++)
				image[i] = (byte)(i * 7);
			File.WriteAllBytes(new string(Module.GetString((CSimpleStringT*)((byte*)VALTAVOMain.pApp + 64))), image);
			ushort crc;
			fixed (byte* p = image)
				crc = Module.ComputeCrc16(p, (uint)image.Length, 0);
			byte[] start = new byte[43];
			start[0] = 2;
			start[3] = 450 >> 8;
			start[4] = 450 & 255;
			start[5] = (byte)(crc >> 8);
			start[6] = (byte)crc;
			System.Text.Encoding.ASCII.GetBytes("SDS2-D    0777  TEST DATA           ").CopyTo(start, 7);
			SeqSoftDownValtavo* seq = (SeqSoftDownValtavo*)(nint)(*(int*)((nint)(*(int*)((nint)com + 4)) + 176));

			Assert.True(Send(4, 14, start));
			Assert.Equal(new byte[] { 4, 14, 0, 0 }, Next());
			Assert.Equal(1, Module.GetState(seq));
			Assert.Equal(5, *(int*)((nint)seq + 40));

			Assert.True(Send(4, 15));
			foreach (int received in new[] { 200, 400, 450 })
			{
				byte[] a = Next();
				Assert.Equal(15, a[1]);
				Assert.Equal(received, a[6] << 8 | a[7]);
			}
			Assert.Equal(2, Module.GetState(seq));

			Assert.True(Send(4, 16));
			Assert.Equal(new byte[] { 4, 16, 0, 1, 0 }, Next());
			Assert.Equal(5, Module.GetState(seq));
			Assert.Equal(50, *(int*)((nint)seq + 40));

			Assert.True(Send(4, 4));
			Assert.StartsWith("SDS2-D    0777", System.Text.Encoding.ASCII.GetString(Next(), 4, 36));
		}
	}
}
