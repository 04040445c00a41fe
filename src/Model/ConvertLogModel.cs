/*
 * Tallies one named conversion run; nothing here ties the three outcome counts to TotalCount.
 */
namespace BelbeRio.Model
{
    public class ConvertLogModel
    {
        public string Name { get; set; }
        public int TotalCount { get; set; }
        public int SuccessCount { get; set; }
        public int LockCount { get; set; }
        public int FailureCount { get; set; }
    }
}
