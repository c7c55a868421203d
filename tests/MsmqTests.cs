/*
 * Drives one private MSMQ queue through SB_MSMQ. Messages come back first in, first out, and a
 * 201-character body is refused. Reads on an emptied queue throw MessageQueueException without
 * leaving the queue locked, and every send after Delete or Close fails.
 */
using FenroVik.ScriptBox.SBapi;
using Xunit;

public class MsmqTests
{
    [Fact]
    public void QueueSendPeekReceivePurgeDelete()
    {
        Assert.True(SB_MSMQ.Open(@".\private$\sbapi-tests"));
        Assert.True(SB_MSMQ.Send("first"));
        Assert.True(SB_MSMQ.Send("second"));
        Assert.False(SB_MSMQ.Send(new string('x', 201)));
        Assert.Equal("first", SB_MSMQ.Peek());
        Assert.Equal("first", SB_MSMQ.Receive());
        Assert.Equal("second", SB_MSMQ.Receive());

        Assert.True(SB_MSMQ.Send("third"));
        SB_MSMQ.Purge();
        Assert.Throws<System.Messaging.MessageQueueException>(() => SB_MSMQ.Peek());
        Assert.Throws<System.Messaging.MessageQueueException>(() => SB_MSMQ.Receive());
        // Neither failed read keeps the queue's lock: another thread still sends.
        Assert.True(Engine.OnAnotherThread(() => SB_MSMQ.Send("from another thread")));
        SB_MSMQ.Delete();
        Assert.False(SB_MSMQ.Send("after delete"));
        SB_MSMQ.Close();
        Assert.False(SB_MSMQ.Send("after close"));
    }
}
