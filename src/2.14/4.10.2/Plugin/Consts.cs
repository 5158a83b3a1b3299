namespace Plugin
{
	public static class Consts
	{
		/// <summary>
		/// Module id the host checks for this plugin's license, through the attribute on
		/// EntryPoint.
		/// </summary>
		public const int PluginLicenseModuleId = 21016318;

		public const string SentryDsn = "https://SENTRY_PUBLIC_KEY@sentry.example/0";

		public const string ElkUrl = "https://logs.example";

		/// <summary>
		/// Формат версии {Major_Version}.{Minor_Version}.{Code_Version}.{iiko_version}, например, 2.2.13.12345
		/// 
		/// Если у проекта Format больше одного то сюда необходимо добавлять нижнюю границу
		/// </summary>
		public const string ReleaseVersion = "2.14.0.9480";

		/// <summary>
		/// Формат: dev, alpha, beta, rc, beta, release
		/// </summary>
		public const string ReleaseType = "dev";

		/// <summary>
		/// Название плагина
		/// </summary>
		public const string ProjectName = "iiko-sailplay";

		/// <summary>
		/// Тип модуля. Плагины всегда plugin
		/// </summary>
		public const string SourceName = "plugin";

		public const string PluginName = "SailPlayPlugin";
	}
}
