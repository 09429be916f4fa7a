/*
 * Defines bit flags naming server and client roles, so one value can combine several roles with
 * bitwise OR.
 */
using System;

namespace ETModel
{
	[Flags]
	public enum AppType
	{
		None		= 0,
		Manager = 1 << 0,
		Realm		= 1 << 1,
		Gate		= 1 << 2,
		Http		= 1 << 3,
		DB			= 1 << 4,
		Location	= 1 << 5,
		Map			= 1 << 6,
		BenchmarkWebsocketServer = 1 << 26,
		BenchmarkWebsocketClient = 1 << 27,
		Robot = 1 << 28,
		Benchmark = 1 << 29,
		ClientH = 1 << 30,
		/// <summary>
		/// 1 &lt;&lt; 31 sets the sign bit of this int-backed enum, so ClientM has a negative
		/// value.
		/// </summary>
		ClientM = 1 << 31,

		AllServer = Manager | Realm | Gate | Http | DB | Location| Map | BenchmarkWebsocketServer,
	}
}
