/*
 * Wraps one OleDb connection to a cache database file and runs the queries the rest of the program
 * needs: TemplateInfo name/value pairs, ProjectImages pixel data, font tables and table copies.
 * OpenConnectionToFile must run before any other method, because every command is created from the
 * shared m_connection. SetPrimaryKeys keeps its progress in TemplateInfo through the read, insert
 * and update helpers. ConvertProjectImagesTo32Bpp depends on such a key for its generated UPDATE.
 * The font readers fill the dictionary that FontDrawer draws from.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.OleDb;
using System.Collections.Specialized;
using System.Data;
using System.Drawing.Imaging;
using Xceed.Zip;
using Xceed.Compression.Formats;
using Evteria.RemoteAccess.Fonts;

namespace Evteria.RemoteAccess
{
    class DAL
    {
        #region Members

        /// <summary>
        /// Created once in the constructor and reused for every command; its connection string is
        /// set only when it is opened.
        /// </summary>
        OleDbConnection m_connection = null;

        #endregion

        #region Properties

        internal OleDbConnection Connection
        {
            get
            {
                return m_connection;
            }
        }

        #endregion

        #region c'tor

        internal DAL()
        {
            m_connection = new OleDbConnection();
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Nulls Data8bppORG in every ProjectImages row; GetImageFromCacheFile then returns false
        /// for those rows because the byte[] cast fails.
        /// </summary>
        internal void ClearProjectImagesData8bppORG()
        {
            using (OleDbCommand cmd = m_connection.CreateCommand())
            {
                cmd.CommandText = "Update ProjectImages Set Data8bppORG=Null";
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Returns FieldData of the first matching row, or null when no row matches; a null name is
        /// searched as an empty string, and FieldData must hold text since it is cast straight to
        /// string.
        /// </summary>
        internal string GetFieldDataForFieldName(string fieldName)
        {
            using (OleDbCommand command = m_connection.CreateCommand())
            {
                command.CommandText = "Select * From TemplateInfo Where FieldName=?";
                command.Parameters.AddWithValue("@FieldName", fieldName ?? string.Empty);
                using (OleDbDataReader reader = command.ExecuteReader())
                {
                    if (reader.Read())
                        return (string)reader["FieldData"];
                    else
                        return null;
                }
            }
        }

        /// <summary>
        /// Overwrites FieldData in every row with this name; when no row matches nothing is written
        /// and no row is added, which is why SetPrimaryKeys inserts the row first.
        /// </summary>
        internal void UpdatetFieldDataInTemplateInfo(string fieldName, string fieldData)
        {
            using (OleDbCommand command = m_connection.CreateCommand())
            {
                // OleDb binds each ? by the order parameters are added, not by their names, so
                // FieldData must be added before FieldName to match this statement.
                command.CommandText = "Update TemplateInfo Set FieldData=? Where FieldName=?";
                command.Parameters.AddWithValue("@FieldData", fieldData ?? string.Empty);
                command.Parameters.AddWithValue("@FieldName", fieldName ?? string.Empty);
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Opens only a closed connection; on an open one the call does nothing and filePath is
        /// ignored, so switching files needs CloseConnection first.
        /// </summary>
        internal void OpenConnectionToFile(string filePath)
        {
            if (m_connection.State == ConnectionState.Closed)
            {
                m_connection.ConnectionString = Utils.OleDbConnectionStringProvider + filePath;
                m_connection.Open();
            }
        }

        internal void CloseConnection()
        {
            if (m_connection != null)
                if (m_connection.State != ConnectionState.Closed)
                    m_connection.Close();
        }

        /// <summary>
        /// Adds a row without checking for an existing one with the same name; parameter order
        /// follows the column list because binding is positional.
        /// </summary>
        internal void InsertIntoTemplateInfo(string fieldName, string fieldData)
        {
            using (OleDbCommand command = m_connection.CreateCommand())
            {
                command.CommandText = "INSERT INTO TemplateInfo (FieldName,FieldData) VALUES (?,?)";
                command.Parameters.AddWithValue("@FieldName", fieldName ?? string.Empty);
                command.Parameters.AddWithValue("@FieldData", fieldData ?? string.Empty);
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Rebuilds Data8bppORG for each row whose LibCRC is neither -1 nor 0 and whose CRC is not
        /// -1: Data8bpp is decompressed, expanded from 8bpp to 32bpp using the row's Dx and Dy, and
        /// all rows are written back in one adapter.Update.
        /// </summary>
        internal void ConvertProjectImagesTo32Bpp()
        {
            using (OleDbDataAdapter adapter = new OleDbDataAdapter("Select * From ProjectImages Where LibCRC<>-1 And LibCRC<>0 And CRC<>-1", m_connection))
            {
                using (OleDbCommandBuilder builder = new OleDbCommandBuilder(adapter))
                {
                    DataSet dataSet = new DataSet();
                    adapter.Fill(dataSet);
                    DataTable table = dataSet.Tables[0];
                    foreach (DataRow tableRow in table.Rows)
                    {
                        byte[] data8bpp = (byte[])tableRow[Utils.ProjectImagesColumns.Data8bpp];
                        // Any failure on a row becomes RemoteDisplayException before Update runs,
                        // so no row of this pass is saved.
                        try
                        {
                            byte[] data8bppDecompressed = Utils.UnCompressData(data8bpp);
                            byte[] data8bppOrg = DrawingUtils.ConvertFrom8BppTo32Bpp(data8bppDecompressed, (int)tableRow[Utils.ProjectImagesColumns.Dx], (int)tableRow[Utils.ProjectImagesColumns.Dy]);
                            tableRow[Utils.ProjectImagesColumns.Data8bppORG] = data8bppOrg;
                        }
                        catch
                        {
                            throw new RemoteDisplayException("Corrupted Cache file", eRemotePlcException.GeneralException);
                        }
                    }
                    // The command builder derives an UPDATE only when the table has a primary key
                    // or unique column, which SetPrimaryKeys adds to ProjectImages.
                    adapter.UpdateCommand = builder.GetUpdateCommand();
                    adapter.Update(dataSet);
                }
            }
        }

        /// <summary>
        /// Adds primary keys to ProjectImages, SystemImages and tblFonts, tracked as bits 0, 1 and
        /// 2 of a byte stored as decimal text in the PrimaryKeys row. A missing row is inserted as
        /// "0", so all three are attempted, and a set bit skips its table on later calls. A bit is
        /// set even when its ALTER fails, since errors are discarded; the row is rewritten only if
        /// a bit changed.
        /// </summary>
        internal void SetPrimaryKeys()
        {
            using (OleDbCommand command = m_connection.CreateCommand())
            {
                //setting flags
                string flagsStr = GetFieldDataForFieldName(Utils.TemplateInfoFieldName.PrimaryKeys);
                ByteBits flags;
                bool changesWereMade = false;
                // Byte.Parse accepts only decimal text from 0 to 255, so the stored value must
                // stay a plain byte.
                if (flagsStr == null)
                {
                    InsertIntoTemplateInfo(Utils.TemplateInfoFieldName.PrimaryKeys, "0");
                    flags = new ByteBits(0);
                }
                else
                    flags = new ByteBits(Byte.Parse(flagsStr));


                if (flags[0] == 0)
                {
                    flags[0] = 1;
                    changesWereMade = true;

                    command.CommandText = getAlterCmd("ProjectImages", "[Index]");
                    try
                    {
                        command.ExecuteNonQuery();
                    }
                    catch { }
                }

                if (flags[1] == 0)
                {
                    flags[1] = 1;
                    changesWereMade = true;

                    command.CommandText = getAlterCmd("SystemImages", "[Index]");
                    try
                    {
                        command.ExecuteNonQuery();
                    }
                    catch { }
                }

                if (flags[2] == 0)
                {
                    flags[2] = 1;
                    changesWereMade = true;

                    command.CommandText = getAlterCmd("tblFonts", "[id]");
                    try
                    {
                        command.ExecuteNonQuery();
                    }
                    catch { }
                }

                if (changesWereMade)
                    UpdatetFieldDataInTemplateInfo(Utils.TemplateInfoFieldName.PrimaryKeys, flags.Value.ToString());
            }
        }

        /// <summary>
        /// Creates the destination with the source's columns and rows through SELECT INTO; an
        /// existing destination is left untouched, never overwritten or merged.
        /// </summary>
        internal void CopyTable(string sourceTableName, string destinationTableName)
        {
            if (!tableExists(destinationTableName))
            {
                using (OleDbCommand command = m_connection.CreateCommand())
                {
                    command.CommandText = "Select * Into " + destinationTableName + " From " + sourceTableName;
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Every DosFont row gets Id 255 and key "255", the index FontDrawer keeps on bitmap fonts;
        /// Add rejects a repeated key, so a second DosFont row makes the call throw.
        /// </summary>
        internal void FillListWithDosFontsFromConnection(ref OrderedDictionary fontsList)
        {
            using (OleDbCommand command = m_connection.CreateCommand())
            {
                command.CommandText = "Select * From DosFont Order By id";
                OleDbDataReader fonsReader = command.ExecuteReader();
                int i = 0;
                while (fonsReader.Read())
                {
                    Font font = new Font();
                    font.FontHeader = (byte[])fonsReader["FontHeader"];
                    font.FontBitmaps = (byte[])fonsReader["FontBitmaps"];
                    font.Id = 255;
                    font.CRC = (int)fonsReader["FontCRC"];

                    fontsList.Add(font.Id.ToString(), font);
                    i++;
                }
            }
        }

        /// <summary>
        /// Numbers fonts by position in id order, not by the id value: rows with id 3, 7 and 9
        /// become keys "0", "1" and "2", the fontIndex values FontDrawer looks up.
        /// </summary>
        internal void FillListWithFontsFromConnection(ref OrderedDictionary fontsList)
        {
            using (OleDbCommand command = m_connection.CreateCommand())
            {
                command.CommandText = "Select * From tblFonts Order By id";
                OleDbDataReader fonsReader = command.ExecuteReader();
                int i = 0;
                while (fonsReader.Read())
                {
                    Font font = new Font();
                    font.FontHeader = (byte[])fonsReader["FontHeader"];
                    font.FontBitmaps = (byte[])fonsReader["FontBitmaps"];
                    font.Id = i;
                    font.CRC = (int)fonsReader["FontCRC"];

                    fontsList.Add(font.Id.ToString(), font);
                    i++;
                }
            }
        }

        /// <summary>
        /// Returns true with the fields of the row whose CRC equals requestedImageCRC; with no row
        /// the outs stay -1, -1, null, 0 and 0. Any exception, such as a Null Data8bppORG, yields
        /// false, and fields read before the failing one keep their row values.
        /// </summary>
        internal bool GetImageFromCacheFile(int requestedImageCRC, out int crc, out int libCRC, out byte[] data8BppORG, out int width, out int height)
        {
            crc = -1;
            libCRC = -1;
            data8BppORG = null;
            width = 0;
            height = 0;
            try
            {
                using (OleDbCommand command = m_connection.CreateCommand())
                {
                    command.CommandText = "Select * From ProjectImages Where CRC=" + requestedImageCRC;
                    OleDbDataReader reader = command.ExecuteReader();
                    if (reader.Read())
                    {
                        crc = (int)reader["CRC"];
                        libCRC = (int)reader["LibCRC"];
                        data8BppORG = (byte[])reader["Data8bppORG"];
                        width = (int)reader["Dx"];
                        height = (int)reader["Dy"];
                        return true;
                    }
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// For example ("tblFonts", "[id]") gives ALTER TABLE tblFonts ADD CONSTRAINT PrimaryKey
        /// PRIMARY KEY ( [id] ) .
        /// </summary>
        private static string getAlterCmd(string tableName, string columnName)
        {
            return "ALTER TABLE " + tableName + " ADD CONSTRAINT PrimaryKey PRIMARY KEY ( " + columnName + " ) ";
        }

        /// <summary>
        /// Column 2 of the OleDb tables schema is TABLE_NAME; the match is exact and
        /// case-sensitive.
        /// </summary>
        private bool tableExists(string tableName)
        {
            List<string> tablesList = new List<string>();
            DataTable schemaTable = m_connection.GetSchema("tables");
            foreach (DataRow row in schemaTable.Rows)
            {
                tablesList.Add(row[2].ToString());
            }

            return tablesList.Contains(tableName);
        }

        #endregion
    }
}
