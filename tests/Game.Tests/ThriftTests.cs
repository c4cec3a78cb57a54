/*
 * Checks the Thrift structs of the game model and the TCP request client. RoundTrip writes a
 * struct into a memory buffer with the binary or compact protocol and reads it back into a new
 * instance, so each theory runs under both encodings; the tests compare the values and the __isset
 * flags that decide which optional fields are written. One test writes a struct by hand to act as
 * a newer writer. The TCP tests run a one-shot peer on a loopback port that reads a 4-byte
 * big-endian length and a body, then replies with a chosen frame, while Run steps the client's
 * coroutine within a ten-second limit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using com.selsario.services;
using NetworkModel;
using Thrift.Protocol;
using Thrift.Transport;
using Xunit;

public class ThriftTests
{
    static TProtocol Protocol(string name, TTransport transport)
    {
        // Any name other than "binary" selects the compact protocol.
        return name == "binary" ? new TBinaryProtocol(transport) : (TProtocol)new TCompactProtocol(transport);
    }

    static T RoundTrip<T>(string protocol, TBase value) where T : TBase, new()
    {
        var buffer = new TMemoryBuffer();
        value.Write(Protocol(protocol, buffer));
        T back = new T();
        // The read uses a new buffer over the written bytes, so it starts at the first byte rather
        // than where the writer stopped.
        back.Read(Protocol(protocol, new TMemoryBuffer(buffer.GetBuffer())));
        return back;
    }

    [Theory]
    [InlineData("binary")]
    [InlineData("compact")]
    public void SavedStructsReadBackEqual(string protocol)
    {
        // The values test the encoding: Cyrillic text, a tiny negative double, a list holding
        // zero, a negative number and int.MaxValue, and the optional RaceCar set.
        var opponent = new TournamentOpponent("GT-R", "Ночной гонщик", true, false, 11.375, -2.5e-7, new List<int> { 0, -1, 70000, int.MaxValue }, 3, 0.12, 0.31, 2) { RaceCar = true };
        // The second opponent has an empty name and an empty list, and it leaves RaceCar unset, so
        // the isset flag is compared in both states.
        var info = new TournamentInfo("city_night", new List<TournamentOpponent> { opponent, new TournamentOpponent("Mini", "", false, true, 0, 0, new List<int>(), 0, 0, 0, 0) }, 1) { DefeatsNum = 4 };
        TournamentInfo infoBack = RoundTrip<TournamentInfo>(protocol, info);
        // ToString covers the printed fields; FakeBoosters and the raceCar flag are also compared
        // directly below.
        Assert.Equal(info.ToString(), infoBack.ToString());
        Assert.Equal(2, infoBack.Opponents.Count);
        for (int i = 0; i < 2; i++)
        {
            Assert.Equal(info.Opponents[i].ToString(), infoBack.Opponents[i].ToString());
            Assert.Equal(info.Opponents[i].FakeBoosters, infoBack.Opponents[i].FakeBoosters);
            Assert.Equal(info.Opponents[i].__isset.raceCar, infoBack.Opponents[i].__isset.raceCar);
        }

        // The counters include a fractional double, and the date is a long far past the int range.
        var quests = new DailyQuestData(new Dictionary<string, double> { { "wins", 3 }, { "distance", 1234.5678 } }, new List<string> { "win_3", "drive_5km" }, 637000000000000000L)
        {
            PlatinumCrates = 0,
            GiveReward = new Dictionary<string, bool> { { "win_3", true }, { "drive_5km", false } },
        };
        DailyQuestData questsBack = RoundTrip<DailyQuestData>(protocol, quests);
        Assert.Equal(quests.Counters, questsBack.Counters);
        Assert.Equal(quests.RunningQuests, questsBack.RunningQuests);
        Assert.Equal(quests.StartQuestsDate, questsBack.StartQuestsDate);
        Assert.Equal(quests.GiveReward, questsBack.GiveReward);
        // A zero that was set is sent and stays set.
        Assert.True(questsBack.__isset.platinumCrates);
    }

    [Theory]
    [InlineData("binary")]
    [InlineData("compact")]
    public void UnsetOptionalFieldsStayUnset(string protocol)
    {
        UpgradeCard card = RoundTrip<UpgradeCard>(protocol, new UpgradeCard(3, 2));
        Assert.Equal(3, card.Category);
        Assert.Equal(2, card.Grade);
        Assert.False(card.__isset.willInstall);
        // Assigning WillInstall sets its flag, and the flag survives the round trip.
        Assert.True(RoundTrip<UpgradeCard>(protocol, new UpgradeCard(3, 2) { WillInstall = 0.5 }).__isset.willInstall);

        // GiveReward and PlatinumCrates are never assigned here, so they come back unset, and
        // GiveReward comes back null.
        DailyQuestData quests = RoundTrip<DailyQuestData>(protocol, new DailyQuestData(new Dictionary<string, double>(), new List<string>(), 0));
        Assert.False(quests.__isset.platinumCrates);
        Assert.False(quests.__isset.giveReward);
        Assert.Null(quests.GiveReward);

        // A default TournamentInfo marks its defaults as set, so they travel.
        Assert.True(RoundTrip<TournamentInfo>(protocol, new TournamentInfo("t", new List<TournamentOpponent>(), 0)).__isset.falseStartCount);
    }

    [Theory]
    [InlineData("binary")]
    [InlineData("compact")]
    public void AnOlderReaderSkipsFieldsItDoesNotKnow(string protocol)
    {
        // A newer UpgradeCard: the known fields around a field 9 that holds a whole struct.
        var buffer = new TMemoryBuffer();
        TProtocol oprot = Protocol(protocol, buffer);
        oprot.WriteStructBegin(new TStruct("UpgradeCard"));
        oprot.WriteFieldBegin(new TField { Name = "category", Type = TType.I32, ID = 1 });
        oprot.WriteI32(5);
        oprot.WriteFieldEnd();
        // Field 9 is unknown to UpgradeCard, so Read must skip the whole nested struct, list
        // included, to reach grade after it.
        oprot.WriteFieldBegin(new TField { Name = "extra", Type = TType.Struct, ID = 9 });
        new TournamentOpponent("GT-R", "x", true, true, 1, 2, new List<int> { 1, 2 }, 1, 0, 0, 1).Write(oprot);
        oprot.WriteFieldEnd();
        oprot.WriteFieldBegin(new TField { Name = "grade", Type = TType.I32, ID = 2 });
        oprot.WriteI32(1);
        oprot.WriteFieldEnd();
        oprot.WriteFieldBegin(new TField { Name = "willInstall", Type = TType.Double, ID = 3 });
        oprot.WriteDouble(0.25);
        oprot.WriteFieldEnd();
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();

        var card = new UpgradeCard();
        card.Read(Protocol(protocol, new TMemoryBuffer(buffer.GetBuffer())));
        // The known fields both before and after the unknown field arrive intact.
        Assert.Equal(5, card.Category);
        Assert.Equal(1, card.Grade);
        Assert.Equal(0.25, card.WillInstall);

        // A required field of another type is skipped too, and then counts as missing.
        buffer = new TMemoryBuffer();
        oprot = Protocol(protocol, buffer);
        oprot.WriteStructBegin(new TStruct("UpgradeCard"));
        oprot.WriteFieldBegin(new TField { Name = "category", Type = TType.I32, ID = 1 });
        oprot.WriteI32(5);
        oprot.WriteFieldEnd();
        // The grade id arrives with a string type, so the reader skips it; grade is required, so
        // the struct then lacks it.
        oprot.WriteFieldBegin(new TField { Name = "grade", Type = TType.String, ID = 2 });
        oprot.WriteString("A");
        oprot.WriteFieldEnd();
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
        var ex = Assert.Throws<TProtocolException>(() => new UpgradeCard().Read(Protocol(protocol, new TMemoryBuffer(buffer.GetBuffer()))));
        Assert.Equal(TProtocolException.INVALID_DATA, ex.Type);
    }

    /// <summary>Runs a request coroutine the way the frame loop would, one step a frame.</summary>
    static void Run(IEnumerator request)
    {
        var clock = Stopwatch.StartNew();
        // The one-millisecond sleep gives the socket time between steps, and after ten seconds the
        // assertion fails the test instead of spinning forever.
        while (request.MoveNext())
        {
            Assert.True(clock.Elapsed < TimeSpan.FromSeconds(10), "the request never finished");
            System.Threading.Thread.Sleep(1);
        }
    }

    /// <summary>A one-connection peer on 127.0.0.1: reads one framed request and sends back answer.</summary>
    static Task<byte[]> Peer(TcpListener listener, Func<byte[], byte[]> answer)
    {
        return Task.Run(() =>
        {
            using TcpClient client = listener.AcceptTcpClient();
            // The client is disposed when the task ends, which closes the connection; the
            // short-answer case needs that close to end its read.
            NetworkStream stream = client.GetStream();
            byte[] head = new byte[4];
            stream.ReadExactly(head);
            // The head holds a big-endian length, which NetworkToHostOrder turns into the body
            // size; for example the bytes 00 00 00 03 give 3.
            byte[] body = new byte[IPAddress.NetworkToHostOrder(BitConverter.ToInt32(head))];
            stream.ReadExactly(body);
            byte[] reply = answer(body);
            stream.Write(reply);
            stream.Flush();
            // The body is returned so that the test can check exactly what the client sent.
            return body;
        });
    }

    /// <summary>
    /// The length is given apart from the body, so a frame can announce more bytes than it carries.
    /// </summary>
    static byte[] Framed(int length, byte[] body)
    {
        byte[] frame = new byte[4 + body.Length];
        BitConverter.GetBytes(IPAddress.HostToNetworkOrder(length)).CopyTo(frame, 0);
        body.CopyTo(frame, 4);
        return frame;
    }

    [Fact]
    public async Task TcpRequestSendsAFramedMessageAndReadsTheAnswer()
    {
        // Port 0 lets the system pick a free port, which is read back from LocalEndpoint.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        try
        {
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Task<byte[]> peer = Peer(listener, body =>
            {
                // The peer decodes the request and echoes its RequestUid with "-ok", so the answer
                // proves that the client read the reply frame and not some other data.
                MessageWrap got = TMemoryBuffer.DeSerializeCompact<MessageWrap>(body);
                byte[] answer = TMemoryBuffer.SerializeCompact(new SupportRequestAnswer { Uid = got.RequestUid + "-ok" });
                return Framed(answer.Length, answer);
            });

            var request = new MessageWrap(new byte[] { 1, 2, 3 }, ServiceOpp.AdvertisingInfo) { RequestUid = "ad-42", Env = 1 };
            request.Profile = new UserProfile(new byte[] { 9 }) { DeviceId = "device" };
            byte[] response = null;
            // The callback gets the reply body without its length head, as the compact decode
            // below shows.
            Run(new TcpRequest("127.0.0.1", port).DoRequest(request, true, false, data => response = data));

            MessageWrap sent = TMemoryBuffer.DeSerializeCompact<MessageWrap>(await peer);
            Assert.Equal(request.ToString(), sent.ToString());
            Assert.Equal(new byte[] { 1, 2, 3 }, sent.Sid);
            Assert.Equal("device", sent.Profile.DeviceId);
            // Unset optional fields of the request and of its profile are not sent and stay unset
            // on the peer's side.
            Assert.False(sent.Profile.__isset.name);
            Assert.False(sent.__isset.session);
            Assert.Equal("ad-42-ok", TMemoryBuffer.DeSerializeCompact<SupportRequestAnswer>(response).Uid);
        }
        finally
        {
            listener.Stop();
        }
    }

    [Fact]
    public async Task TcpRequestGivesNoAnswerForABadLengthAShortAnswerOrNoPeer()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        try
        {
            // A length past 1 MiB is refused before anything is read.
            Task<byte[]> peer = Peer(listener, body => Framed(1048577, new byte[0]));
            // The response starts non-null, so a null afterwards shows that the callback ran with
            // null; 1048577 is 1024 * 1024 + 1, one byte past the limit.
            byte[] response = new byte[1];
            Run(new TcpRequest("127.0.0.1", port).DoRequest(new byte[] { 7 }, true, false, data => response = data));
            // The peer still got the one-byte request, so only the reading of the answer failed.
            Assert.Equal(new byte[] { 7 }, await peer);
            Assert.Null(response);

            // The frame announces 10 bytes, but the peer sends 3 and closes.
            peer = Peer(listener, body => Framed(10, new byte[] { 1, 2, 3 }));
            response = new byte[1];
            Run(new TcpRequest("127.0.0.1", port).DoRequest(new byte[] { 7 }, true, false, data => response = data));
            Assert.Equal(new byte[] { 7 }, await peer);
            Assert.Null(response);
        }
        finally
        {
            listener.Stop();
        }

        // After Stop nothing listens on the port, so the connection fails; called shows that the
        // callback still runs, and it gets null.
        bool called = false;
        byte[] none = new byte[1];
        Run(new TcpRequest("127.0.0.1", port).DoRequest(new byte[] { 7 }, true, false, data => { called = true; none = data; }));
        Assert.True(called);
        Assert.Null(none);
    }
}
