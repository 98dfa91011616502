/*
 * Plain data type with a string and a nullable bool, both read-write.
 */
namespace Sismologia.Forms.Messages
{
    public class VerTemblorJson
    {
        public string tid { get; set; }
        public bool? losenti { get; set; }
    }
}
