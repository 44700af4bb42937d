/*
 * Names a chat room member without an account by email.
 */
namespace brataVik.DTO.Hub.Response
{
    public class NonRegisteredChatRoomMembersData
    {
        public string Email { get; set; }
    }
}
