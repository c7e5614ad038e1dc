namespace Caching {
	internal class RepositoryHolder {
		public static EA.Repository Repository;
	}
}
