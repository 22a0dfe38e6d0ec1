/*
 * Checks two ID906H edge cases against the reader process: a tag shorter than BytesCount, and a
 * write reply without the acknowledgement.
 */
using System;
using Xunit;

namespace ZapisovaniKarty.Tests
{
    public class ID906HTests
    {
        [Fact]
        public void TagFrameClosedEarlyGivesTheShorterId()
        {
            // The tag event is posted to this context, so the event test needs it.
            Helpers.UseUiContext();
            using (StandInReader reader = new StandInReader())
            using (ID906H id906 = new ID906H())
            {
                ulong? tag = null;
                id906.BytesCount = 8;
                id906.OnIdTag += (source, IdTag) => tag = IdTag;
                id906.Open(StandInReader.Port);

                // Eight hex digits are four bytes, while BytesCount asks for eight.
                reader.Present("1234ABCD");
                StandInReader.PumpUntil(() => tag != null);

                Assert.Equal(0x1234ABCDUL, tag);
            }
        }

        [Fact]
        public void WriteReplyWithoutOkFails()
        {
            using (StandInReader reader = new StandInReader())
            {
                // The test expects this reply to end the operation with -1 rather than the 1 of
                // success.
                ID906H id906 = StandInReader.Send('W', 0x0123456789ABCDEF, 1, new byte[] { 1, 2, 3, 4 });
                Assert.Equal(-1, id906.VysledekOperace);
            }
        }
    }
}
