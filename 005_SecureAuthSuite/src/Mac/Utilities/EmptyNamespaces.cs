// Namespaces the app's files import that hold no type of their own.
namespace Securely.SDK { }
namespace Secure.Auth.Suite.Mac.Classes { }
namespace Secure.Auth.Suite.Mac.Utils { }
