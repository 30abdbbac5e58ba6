/*
 * Setup has an empty body, so calling it does nothing.
 */
using System.Runtime.CompilerServices ;

public static class pthread_win
{
	public static void Setup(){}
}
