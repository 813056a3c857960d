namespace CalvaLor
{
    /// <summary>
    /// One decoded message waiting to run: its id, its content and whether it has run.
    /// </summary>
    public class DecoderData
    {
        public int msgID;
        public object msg;
        public bool executed;
    }
}
