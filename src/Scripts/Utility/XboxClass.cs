/// <summary>The Xbox platform's connection, used for syncing objects on the Xbox. This build is not for the Xbox.</summary>
public class XboxClass {
}
