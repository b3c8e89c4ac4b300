using System.Windows;

// テーマ固有のリソース辞書は持たず、コントロールの既定のスタイルは Themes/Generic.xaml にあります。
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
