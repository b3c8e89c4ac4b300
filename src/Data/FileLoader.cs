/*
 * Loads device settings and line definitions through XmlSerializer, and themes as a XAML resource
 * dictionary. Each method first checks that the file exists and throws FileNotFoundException if it
 * does not. Parse failures are rethrown with the file path in the message, and the reader or
 * stream is closed in a finally block whether loading succeeds or fails.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Text;
using System.Windows.Markup;

namespace PelveDor.NextStation.Data
{
    static class FileLoader
    {
        internal static DeviceSetting LoadDeviceSetting(string filePath)
        {
            if (File.Exists(filePath))
            {
                XmlSerializer s = new XmlSerializer(typeof(DeviceSetting));
                // UTF-8 without a byte order mark is the decoding used when the file itself
                // carries no BOM.
                StreamReader reader = new StreamReader(filePath, new UTF8Encoding(false));
                try
                {
                    return (DeviceSetting)s.Deserialize(reader);
                }
                catch (InvalidOperationException e)
                {
                    throw new InvalidOperationException(filePath + " をデバイス設定ファイルとして読み込めませんでした。", e);
                }
                finally
                {
                    reader.Close();
                }
            }
            else
            {
                throw new FileNotFoundException("デバイス設定ファイルが見つかりません。");
            }
        }

        internal static Line LoadLine(string filePath)
        {
            if (File.Exists(filePath))
            {
                var serializer = new System.Xml.Serialization.XmlSerializer(typeof(Line));
                StreamReader reader = new StreamReader(filePath, new UTF8Encoding(false));
                try
                {
                    return serializer.Deserialize(reader) as Line;
                }
                catch (InvalidOperationException ioe)
                {
                    throw new InvalidOperationException(filePath + " を路線情報ファイルとして読み込めませんでした。", ioe);
                }
                finally
                {
                    reader.Close();
                }
            }
            else
            {
                throw new FileNotFoundException("路線情報ファイルが見つかりません。");
            }
        }

        internal static System.Windows.ResourceDictionary LoadTheme(string filePath)
        {
            if (File.Exists(filePath))
            {
                // The stream is opened outside the try, so an error while opening it is not turned
                // into a FileFormatException.
                FileStream fs = new FileStream(filePath, FileMode.Open);
                try
                {
                    XamlReader loader = new XamlReader();
                    // The result is null when the root is not a ResourceDictionary, so callers
                    // must check it.
                    return loader.LoadAsync(fs) as System.Windows.ResourceDictionary;
                }
                catch (XamlParseException xe)
                {
                    throw new FileFormatException($"テーマファイル {filePath} の読み込み時にエラーが発生しました。\n位置：{xe.LineNumber}行 {xe.LinePosition}文字");
                }
                catch (Exception)
                {
                    throw new FileFormatException($"テーマファイル {filePath} の読み込み時にエラーが発生しました。");
                }
                finally
                {
                    fs.Close();
                }
            }
            else
            {
                throw new FileNotFoundException("テーマファイル " + filePath + " が見つかりません。");
            }
        }
    }
}
