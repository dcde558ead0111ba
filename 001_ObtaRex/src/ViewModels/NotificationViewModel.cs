/*
 * Holds one notification list row; dates stay strings, and the int Read flag suits
 * BoolToCheckBoxConverter, which shows only 1 as checked.
 */
namespace ObtaRex.ViewModels
{
    public class NotificationViewModel
    {

        public class ForList
        {
            public int ID { get; set; }
            public string Title { get; set; }
            public string Description { get; set; }
            public string Created_at { get; set; }
            public string Expire_at { get; set; }
            public int IdSystem { get; set; }
            public int Read { get; set; }
        }
    }
}
