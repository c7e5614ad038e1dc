/*
 * Exception for a required package that is absent, carrying a fixed message.
 */
using System;

namespace RDRA20
{
	class PackageNotFoundException : Exception
	{
		public PackageNotFoundException()
			: base("パッケージが見つかりません。RDRAテンプレートを読み込んでください。")
		{
		}
	}
}
