/*
 * Status flag and message that checkout calls return and Main prints.
 */
namespace PosCommons.Model
{
    class ReturnBaseModel
    {
        public string flag { get; set; }
        public string msg { get; set; }
    }
}
