/*
 * State for the flyout menu: host label, logo path and which page entries are visible.
 */
namespace brataVik.DTO.Navigation
{
    public class FlyoutMenuData
    {
        public string HostNameType { get; set; }

        public string HostLogoPath { get; set; }

        public bool IsSelectHostPageVisible { get; set; }

        public bool IsRoomPageVisible { get; set; }
    }
}
