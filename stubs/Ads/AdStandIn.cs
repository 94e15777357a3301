// The ad SDK stand-ins' one switch (not part of any SDK): off, no network fills; a test's own call
// turns it on, and then banners load and an interstitial loads and closes at once when shown.
public static class AdStandIn
{
	public static bool Fill;
}
