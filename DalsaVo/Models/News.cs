/*
 * One news entry as strings; BrId is the value that NewsFullService.HttpNewsFullAsync takes.
 */
namespace DalsaVo.Models
{
    public class News
    {
        public string BrId { get; set; }
        public string BrTitle { get; set; }
        public string BrContent { get; set; }
        public string ThumbnailUrl { get; set; }
    }
}
