using System;
using System.IO;
using SQLite;

namespace MitaVio
{
    /// <summary>
    /// The app's local SQLite database, a file in the app's personal data folder.
    /// </summary>
    public static class DatabaseHelper
    {
        public static string LocalArquivo()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create), "mitavio.db3");
        }

        public static void CriarDB()
        {
            // Opening the connection creates the file when it is missing.
            using (var conexao = new SQLiteConnection(LocalArquivo()))
            {
            }
        }
    }
}
