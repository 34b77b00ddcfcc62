/*
 * Holds the title, subtitle and description of an error message returned with a booking reply.
 */
namespace com.albedex.fendaria.HTTP
{
    public class MessageError
    {
        public string Title { get; set; }

        public string Subtitle { get; set; }
        public string Description { get; set; }
    }
}
