namespace SBSSHKeyStorage
{
}
