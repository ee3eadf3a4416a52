/*
 * GetComponent always returns null, and the class holds no state.
 */
namespace nsoftware.SecureBlackbox {
public class ComponentInt {
public static object GetComponent() {
object result = null;
return result;
        }
public ComponentInt () {}
}

}
