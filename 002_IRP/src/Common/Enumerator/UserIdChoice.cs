/*
 * Enumerates two choices: User_Id with value zero and UserID with value one.
 */
namespace IRP.Common.Enumerator
{
    public enum UserIdChoice
    {
        User_Id = 0,
        UserID = 1
    }

}
