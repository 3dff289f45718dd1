/*
 * Wraps one OleDb connection to a database file and runs every read and write against that file's
 * tables: the TemplateInfo name/value records, the ProjectImages and SystemImages image rows, and
 * the tblFonts and DosFont font rows. OpenConnectionToFile must succeed before any other call,
 * because every method uses the one shared connection, and the connection stays open until
 * CloseConnection. When the file is opened, a Bits column is added to each image table that lacks
 * one. ConvertProjectImagesTo32Bpp decompresses Data8bpp, converts it and stores the result in
 * Data8bppORG. The two GetImageFromCacheFile lookups read that column back, and
 * ClearProjectImagesData8bppORG resets it.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using System.Data.OleDb;

namespace Evteria.RemoteOperator
{
    internal class DAL
    {
        /// <summary>
        /// Every method shares this one connection. The constructor creates it unopened, so a
        /// command run before OpenConnectionToFile throws when it executes.
        /// </summary>
        OleDbConnection m_connection;

        /// <summary>
        /// Hands out the same connection object, so any state the caller changes on it, such as
        /// closing it, affects every method here.
        /// </summary>
        internal OleDbConnection Connection
        {
            get
            {
                return m_connection;
            }
        }

        internal DAL()
        {
            m_connection = new OleDbConnection();
        }

        //------------------------------------------------------
        internal void ClearProjectImagesData8bppORG()
        {
            // Nulls Data8bppORG on every ProjectImages row, with no filter. The
            // GetImageFromCacheFile lookups then fail on those rows until
            // ConvertProjectImagesTo32Bpp refills the column.
            using (OleDbCommand oleDbCommand = m_connection.CreateCommand())
            {
                oleDbCommand.CommandText = "Update ProjectImages Set Data8bppORG=Null";
                oleDbCommand.ExecuteNonQuery();
            }
        }
        //------------------------------------------------------
        internal string GetFieldDataForFieldName(string fieldName)
        {
            using (OleDbCommand oleDbCommand = m_connection.CreateCommand())
            {
                oleDbCommand.CommandText = "Select * From TemplateInfo Where FieldName=?";
                // A null name is sent as an empty string, so it matches rows whose FieldName is
                // empty rather than raising a parameter error.
                oleDbCommand.Parameters.AddWithValue("?", fieldName ?? string.Empty);
                using (OleDbDataReader oleDbDataReader = oleDbCommand.ExecuteReader())
                {
                    // Only the first matching row is read. A FieldData value of DBNull makes the
                    // string cast throw an InvalidCastException, while a missing row returns null.
                    if (oleDbDataReader.Read())
                        return (string)oleDbDataReader["FieldData"];
                    else
                        return null;
                }
            }
        }
        //------------------------------------------------------
        internal void UpdatetFieldDataInTemplateInfo(string fieldName, string fieldData)
        {
            using (OleDbCommand oleDbCommand = m_connection.CreateCommand())
            {
                oleDbCommand.CommandText = "Update TemplateInfo Set FieldData=? Where FieldName=?";
                // OleDb binds "?" parameters by position, not by name, so they must be added in
                // the order the placeholders appear: FieldData first, then FieldName.
                oleDbCommand.Parameters.AddWithValue("?", fieldData ?? string.Empty);
                oleDbCommand.Parameters.AddWithValue("?", fieldName ?? string.Empty);
                oleDbCommand.ExecuteNonQuery();
            }
        }
        //------------------------------------------------------
        internal void OpenConnectionToFile(string filePath)
        {
            // Works only on a closed connection. If the connection is already open, this call does
            // nothing and keeps the current file even when filePath names another one.
            if (m_connection.State == System.Data.ConnectionState.Closed)
            {
                // The provider prefix from Utils and the file path are joined with no separator,
                // so that prefix must end exactly where the path begins.
                m_connection.ConnectionString = Utils.OleDbConnectionStringProvider + filePath;
                m_connection.Open();

                // The column check runs only when the table exists, so a file without
                // ProjectImages is opened unchanged.
                if (tableExists("ProjectImages") && !fieldExists("ProjectImages", "Bits"))
                {
                    using (OleDbCommand oleDbCommand = m_connection.CreateCommand())
                    {
                        try
                        {
                            // Any failure of the ALTER is swallowed here. The UPDATE below runs
                            // outside the try, so its errors still propagate to the caller.
                            oleDbCommand.CommandText = "ALTER TABLE ProjectImages ADD COLUMN Bits INTEGER";
                            oleDbCommand.ExecuteNonQuery();
                        }
                        catch
                        {
                        }

                        // Existing rows get Bits=0, so ConvertProjectImagesTo32Bpp sends them down
                        // its size-based branch rather than the 16-bit one.
                        oleDbCommand.CommandText = "UPDATE ProjectImages SET [Bits]=0";
                        oleDbCommand.ExecuteNonQuery();
                    }
                }

                // As with ProjectImages, the SystemImages table is checked for existence first, so
                // a file without it is left as it is.
                if (tableExists("SystemImages") && !fieldExists("SystemImages", "Bits"))
                {
                    using (OleDbCommand oleDbCommand = m_connection.CreateCommand())
                    {
                        try
                        {
                            oleDbCommand.CommandText = "ALTER TABLE SystemImages ADD COLUMN Bits INTEGER";
                            oleDbCommand.ExecuteNonQuery();
                        }
                        catch
                        {
                        }

                        oleDbCommand.CommandText = "UPDATE SystemImages SET [Bits]=0";
                        oleDbCommand.ExecuteNonQuery();
                    }
                }
            }
        }
        //------------------------------------------------------
        internal void CloseConnection()
        {
            // Closes only when the connection is not already closed, so calling this twice or
            // before opening has no effect.
            if (m_connection != null && m_connection.State != System.Data.ConnectionState.Closed)
                m_connection.Close();
        }
        //------------------------------------------------------
        internal void InsertIntoTemplateInfo(string fieldName, string fieldData)
        {
            using (OleDbCommand oleDbCommand = m_connection.CreateCommand())
            {
                oleDbCommand.CommandText = "INSERT INTO TemplateInfo " +
                        "(FieldName,FieldData)" +
                        " VALUES" +
                        " (?,?)";
                // Same positional binding as the UPDATE: FieldName is added first because it is
                // the first column in the VALUES list.
                oleDbCommand.Parameters.AddWithValue("?", fieldName ?? string.Empty);
                oleDbCommand.Parameters.AddWithValue("?", fieldData ?? string.Empty);

                oleDbCommand.ExecuteNonQuery();
            }
        }
        //------------------------------------------------------
        internal void DeleteFromTemplateInfo(string fieldName)
        {
            using (OleDbCommand oleDbCommand = m_connection.CreateCommand())
            {
                // Removes every row with this FieldName, not just the first one. This uses the
                // Jet/Access "Delete *" form.
                oleDbCommand.CommandText = "Delete * From TemplateInfo Where FieldName=?";
                oleDbCommand.Parameters.AddWithValue("?", fieldName ?? string.Empty);
                oleDbCommand.ExecuteNonQuery();
            }
        }
        //------------------------------------------------------
        internal void ConvertProjectImagesTo32Bpp()
        {
            // Only rows with LibCRC other than -1 or 0 and CRC other than -1 are loaded. Any other
            // row keeps its Data8bppORG unchanged.
            using (var oleDbAdapter = new OleDbDataAdapter("Select * From ProjectImages Where LibCRC<>-1 And LibCRC<>0 And CRC<>-1", m_connection))
            {
                // The builder derives its UPDATE from this SELECT, which needs a key column on
                // ProjectImages. SetPrimaryKeys adds one on [Index].
                using (OleDbCommandBuilder updateCommandBuillder = new OleDbCommandBuilder(oleDbAdapter))
                {
                    DataSet imagesDataSet = new DataSet();
                    oleDbAdapter.Fill(imagesDataSet);

                    foreach (DataRow imageRow in imagesDataSet.Tables[0].Rows)
                    {
                        byte[] convertedData = null;
                        byte[] data8bpp = (byte[])imageRow[Utils.ProjectImagesColumns.Data8bpp];
                        int bits = (int)imageRow[Utils.ProjectImagesColumns.Bits];

                        try
                        {
                            // Data8bpp holds compressed bytes. The decompressed length is what
                            // decides the conversion in the non-16-bit branch below.
                            byte[] unZippedData8bppData = Utils.UnCompressData(data8bpp);

                            // Bits is 16 only for rows that insertRestoredImageIntoDB marked as
                            // image type 16. Every other row goes to the size checks.
                            if (bits == 16)
                            {
                                convertedData = DrawingUtils.ConvertFrom16BppTo32Bpp(unZippedData8bppData, (int)imageRow[Utils.ProjectImagesColumns.Dx], (int)imageRow[Utils.ProjectImagesColumns.Dy]);
                            }
                            else
                            {
                                // Odd widths are rounded up to even for the 8bpp size. For
                                // example, with Dx=5 and Dy=3 the width becomes 6, the 8bpp size
                                // is 6*3=18 and the 16bpp size is 5*3*2=30.
                                int width = (int)imageRow[Utils.ProjectImagesColumns.Dx] + (int)imageRow[Utils.ProjectImagesColumns.Dx] % 2;
                                int sizeFor8BppImage = width * (int)imageRow[Utils.ProjectImagesColumns.Dy];                     
                                int sizeFor16BppImage = (int)imageRow[Utils.ProjectImagesColumns.Dx] * (int)imageRow[Utils.ProjectImagesColumns.Dy] * 2;

                                // A buffer of exactly Dx*Dy*2 bytes is treated as 16bpp even
                                // though Bits is not 16. All other lengths are converted as 8bpp.
                                if (unZippedData8bppData.Length == sizeFor16BppImage)
                                    convertedData = DrawingUtils.ConvertFrom16BppTo32Bpp(unZippedData8bppData, (int)imageRow[Utils.ProjectImagesColumns.Dx], (int)imageRow[Utils.ProjectImagesColumns.Dy]);
                                else if (unZippedData8bppData.Length == sizeFor8BppImage)
                                    convertedData = DrawingUtils.ConvertFrom8BppTo32Bpp(unZippedData8bppData, (int)imageRow[Utils.ProjectImagesColumns.Dx], (int)imageRow[Utils.ProjectImagesColumns.Dy]);
                                else
                                    convertedData = DrawingUtils.ConvertFrom8BppTo32Bpp(unZippedData8bppData, (int)imageRow[Utils.ProjectImagesColumns.Dx], (int)imageRow[Utils.ProjectImagesColumns.Dy]);
                            }

                            // The converted pixels go into Data8bppORG in the in-memory DataSet
                            // only. Nothing reaches the file until the Update after the loop.
                            imageRow[Utils.ProjectImagesColumns.Data8bppORG] = convertedData;
                        }
                        catch
                        {
                            // Any failure while decompressing or converting a row aborts the whole
                            // method before Update, so none of the converted rows are written.
                            throw new RemoteDisplayException("Corrupted Cache file", eRemotePlcException.GeneralException);
                        }
                    }

                    // A single Update writes back every modified row in one pass.
                    oleDbAdapter.UpdateCommand = updateCommandBuillder.GetUpdateCommand();
                    oleDbAdapter.Update(imagesDataSet);
                }
            }
        }
        //------------------------------------------------------
        internal void SetPrimaryKeys()
        {
            using (OleDbCommand oleDbCommand = m_connection.CreateCommand())
            {
                // The PrimaryKeys TemplateInfo record stores, as text, which of the three tables
                // have already been given a key.
                string primaryKeys = GetFieldDataForFieldName(Utils.TemplateInfoFieldName.PrimaryKeys);
                ByteBits byteBits;
                bool bIsNeedUpdate = false;

                if (primaryKeys == null)
                {
                    // The first run creates the record with "0", which gives every position the
                    // value 0 so all three ALTERs are attempted.
                    InsertIntoTemplateInfo(Utils.TemplateInfoFieldName.PrimaryKeys, "0");
                    byteBits = new ByteBits(0);
                }
                else
                    byteBits = new ByteBits(byte.Parse(primaryKeys));

                if (byteBits[0] == 0)
                {
                    // The position is set to 1 before the ALTER runs. Because the ALTER's failure
                    // is ignored, a table that already has a key, or is missing, is still marked
                    // done and is not tried again.
                    byteBits[0] = 1;
                    bIsNeedUpdate = true;
                    // The same command object is reused for all three ALTERs, with only
                    // CommandText changed each time.
                    oleDbCommand.CommandText = getAlterCmd("ProjectImages", "[Index]");
                   
                    try
                    {
                        oleDbCommand.ExecuteNonQuery();
                    }
                    catch
                    {
                    }
                }

                if (byteBits[1] == 0)
                {
                    byteBits[1] = 1;
                    bIsNeedUpdate = true;
                    oleDbCommand.CommandText = getAlterCmd("SystemImages", "[Index]");

                    try
                    {
                        oleDbCommand.ExecuteNonQuery();
                    }
                    catch
                    {
                    }
                }

                if (byteBits[2] == 0)
                {
                    byteBits[2] = 1;
                    bIsNeedUpdate = true;
                    oleDbCommand.CommandText = getAlterCmd("tblFonts", "[id]");

                    try
                    {
                        oleDbCommand.ExecuteNonQuery();
                    }
                    catch
                    {
                    }
                }

                // The record is rewritten only when at least one position changed. Once all three
                // are 1, this call issues no writes.
                if (bIsNeedUpdate)
                    UpdatetFieldDataInTemplateInfo(Utils.TemplateInfoFieldName.PrimaryKeys, byteBits.Value.ToString());
            }
        }
        //------------------------------------------------------
        internal void CopyTable(string sourceTableName, string destinationTableName)
        {
            // SELECT INTO creates the destination table from the source. If the destination
            // already exists, nothing is copied and its contents stay as they are.
            if (!tableExists(destinationTableName))
            {
                using (OleDbCommand oleDbCommand = m_connection.CreateCommand())
                {
                    oleDbCommand.CommandText = "Select * Into " + destinationTableName + " From " + sourceTableName;
                    oleDbCommand.ExecuteNonQuery();
                }
            }
        }
        //------------------------------------------------------
        internal void EmptyTable(string tableName)
        {
            // A missing table makes this a no-op. Otherwise every row is deleted and the table
            // itself is kept.
            if (tableExists(tableName))
            {
                using (OleDbCommand oleDbCommand = m_connection.CreateCommand())
                {
                    oleDbCommand.CommandText = "Delete * From " + tableName;
                    oleDbCommand.ExecuteNonQuery();
                }
            }
        }
        //------------------------------------------------------
        internal void insertRestoredFontIntoDB(int index, int expectedCrc, byte[] bitmaps, byte[] header)
        {
            // The stored header is 2056 bytes. The first 4 source bytes go to offset 0 and the
            // next 2044 go to offset 12, so bytes 4 to 11 stay zero. header must therefore hold at
            // least 2048 bytes, or Array.Copy throws.
            byte[] fontHeader = new byte[2056];
            byte[] faceName = new byte[32];
            byte[] emptyChosenChars = new byte[256];

            Array.Copy(header, 0, fontHeader, 0, 4);
            Array.Copy(header, 4, fontHeader, 12, 2044);

            using (OleDbDataAdapter oleDbAdapter = new OleDbDataAdapter("SELECT * From tblFonts WHERE id=" + index.ToString(), m_connection))
            {
                using (OleDbCommandBuilder updateCommandBuillder = new OleDbCommandBuilder(oleDbAdapter))
                {
                    DataSet fontDataSet = new DataSet();
                    // The fill is used for the table schema, so NewRow gets every tblFonts column.
                    // The new row is added whether or not the SELECT found a row with this id.
                    oleDbAdapter.Fill(fontDataSet);

                    DataTable fontDataSetTable = fontDataSet.Tables[0];

                    DataRow fontDataRow = fontDataSetTable.NewRow();
                    fontDataRow["Id"] = index;
                    fontDataRow["FontCRC"] = expectedCrc;
                    // FaceName and ChosenChars are stored as all-zero buffers of 32 and 256 bytes,
                    // and the numeric font fields below are zeroed except for the two set
                    // explicitly.
                    fontDataRow["FaceName"] = faceName;
                    fontDataRow["Height"] = 0;
                    fontDataRow["Weight"] = 0;
                    fontDataRow["Underline"] = 0;
                    fontDataRow["Italic"] = 0;
                    fontDataRow["StrikeOut"] = 0;
                    fontDataRow["Uname"] = 0;
                    fontDataRow["Charset"] = 0;
                    fontDataRow["ClipPrecision"] = 0;
                    fontDataRow["OutPrecision"] = 0;
                    fontDataRow["PitchAndFamily"] = 0;
                    fontDataRow["Quality"] = 0;
                    fontDataRow["Escapement"] = 0;
                    fontDataRow["Orientation"] = 0;
                    fontDataRow["Width"] = 0;
                    fontDataRow["WidestDigit"] = 9;
                    fontDataRow["IsNumericCharsAveilable"] = -1;
                    fontDataRow["IsSystemFont"] = 0;
                    fontDataRow["ChosenChars"] = emptyChosenChars;
                    fontDataRow["FontHeader"] = fontHeader;
                    fontDataRow["FontBitmaps"] = bitmaps;
                    fontDataSetTable.Rows.Add(fontDataRow);

                    // The builder generates the INSERT from the SELECT's columns, and Update runs
                    // it once for the single added row.
                    oleDbAdapter.InsertCommand = updateCommandBuillder.GetInsertCommand();
                    oleDbAdapter.Update(fontDataSet);
                }
            }
        }
        //------------------------------------------------------
        internal void insertRestoredImageIntoDB(int index, byte[] ZippedImageBytes, Utils.ImageHeader imageHeader)
        {
            using (OleDbDataAdapter oleDbAdapter = new OleDbDataAdapter("SELECT * FROM ProjectImages WHERE CRC=" + imageHeader.Crc.ToString(), m_connection))
            {
                using (OleDbCommandBuilder updateCommandBuillder = new OleDbCommandBuilder(oleDbAdapter))
                {
                    DataSet imagesDataSet = new DataSet();
                    oleDbAdapter.Fill(imagesDataSet);

                    DataTable imagesDataSetTable = imagesDataSet.Tables[0];

                    // A row with the same CRC already present means nothing is inserted, so
                    // restoring the same image twice leaves one row.
                    if (imagesDataSetTable.Rows.Count == 0)
                    {
                        DataRow imagesDataRow = imagesDataSetTable.NewRow();
                        imagesDataRow["Index"] = index;
                        // LibCRC and Crc both receive the header CRC. A restored image whose CRC
                        // is 0 or -1 is therefore skipped by ConvertProjectImagesTo32Bpp.
                        imagesDataRow["LibCRC"] = imageHeader.Crc;
                        imagesDataRow["Crc"] = imageHeader.Crc;
                        // Only the compressed Data8bpp is stored here. Data8bppORG stays empty
                        // until ConvertProjectImagesTo32Bpp fills it.
                        imagesDataRow["Data8bpp"] = ZippedImageBytes;
                        imagesDataRow["DxORG"] = imageHeader.Dx;
                        imagesDataRow["DyORG"] = imageHeader.Dy;
                        imagesDataRow["Dx"] = imageHeader.Dx;
                        imagesDataRow["Dy"] = imageHeader.Dy;

                        // RecordStatus 1 marks images with flash bytes.
                        // GetImageFromCacheFileByIndex returns pixel data only for status 1, and
                        // for status 0 it reports the size with null data.
                        if (imageHeader.NumOfBytesInFlash > 0)
                            imagesDataRow["RecordStatus"] = 1;
                        else
                            imagesDataRow["RecordStatus"] = 0;

                        // Every restored row gets the same fixed ImagePath.
                        imagesDataRow["ImagePath"] = @"Evteria;System\ArrowRightYellow.bmp";

                        // Bits=16 routes the row to the 16bpp converter in
                        // ConvertProjectImagesTo32Bpp, and 0 lets that method choose by buffer
                        // length.
                        if (imageHeader.ImageType == 16)
                            imagesDataRow["Bits"] = 16;
                        else
                            imagesDataRow["Bits"] = 0;

                        imagesDataSetTable.Rows.Add(imagesDataRow);

                        oleDbAdapter.InsertCommand = updateCommandBuillder.GetInsertCommand();
                        oleDbAdapter.Update(imagesDataSet);
                    }
                }
            }
        }
        //------------------------------------------------------
        internal void FillListWithDosFontsFromConnection(ref OrderedDictionary fontsList)
        {
            using (OleDbCommand oleDbCommand = m_connection.CreateCommand())
            {
                oleDbCommand.CommandText = "Select * From DosFont Order By id";
                using (OleDbDataReader oleDbDataReader = oleDbCommand.ExecuteReader())
                {
                    int i = 0;                    
                    while (oleDbDataReader.Read())
                    {
                        Fonts.Font font = new Fonts.Font();
                        font.FontHeader = (byte[])oleDbDataReader["FontHeader"];
                        font.FontBitmaps = (byte[])oleDbDataReader["FontBitmaps"];
                        // Every DosFont row is given Id 255 and therefore the key "255", whatever
                        // its stored id.
                        font.Id = 255;
                        font.CRC = (int)oleDbDataReader["FontCRC"];
                        fontsList.Add(font.Id.ToString(), font);
                        i++;
                    }
                }
            }
        }
        //------------------------------------------------------
        internal void FillListWithFontsFromConnection(ref OrderedDictionary fontsList)
        {
            using (OleDbCommand oleDbCommand = m_connection.CreateCommand())
            {
                oleDbCommand.CommandText = "Select * From tblFonts Order By id";

                using (OleDbDataReader oleDbDataReader = oleDbCommand.ExecuteReader())
                {
                    int i = 0;

                    while (oleDbDataReader.Read())
                    {
                        Fonts.Font font = new Fonts.Font();
                        font.FontHeader = (byte[])oleDbDataReader["FontHeader"];
                        font.FontBitmaps = (byte[])oleDbDataReader["FontBitmaps"];
                        // Id is the row's position in id order, not the stored id. For example,
                        // stored ids 3, 7 and 9 become Ids 0, 1 and 2, with keys "0", "1" and "2".
                        font.Id = i;
                        font.CRC = (int)oleDbDataReader["FontCRC"];
                        fontsList.Add(font.Id.ToString(), font);
                        i++;
                    }
                }
            }
        }
        //------------------------------------------------------
        internal bool GetImageFromCacheFile(
            int requestedImageCRC,
            out int crc,
            out int libCRC,
            out byte[] data8BppORG,
            out int width,
            out int height
            )
        {
            // The defaults are set before the try, so the out values are defined on every return
            // path.
            crc = -1;
            libCRC = -1;
            data8BppORG = null;
            width = 0;
            height = 0;

            // Any error, including a DBNull Data8bppORG failing the byte[] cast, returns false. By
            // then crc and libCRC may already hold the row's values.
            try
            {
                using (OleDbCommand oleDbCommand = m_connection.CreateCommand())
                {
                    oleDbCommand.CommandText = "Select * From ProjectImages Where CRC=" + requestedImageCRC.ToString();
                    using (OleDbDataReader oleDbDataReader = oleDbCommand.ExecuteReader())
                    {
                        // Only the first row with the requested CRC is used.
                        if (oleDbDataReader.Read())
                        {
                            crc = (int)oleDbDataReader["CRC"];
                            libCRC = (int)oleDbDataReader["LibCRC"];
                            data8BppORG = (byte[])oleDbDataReader["Data8bppORG"];
                            width = (int)oleDbDataReader["Dx"];
                            height = (int)oleDbDataReader["Dy"];

                            return true;
                        }
                    }
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }
        //------------------------------------------------------
        internal bool GetImageFromCacheFileByIndex(
            int index,
            out int crc,
            out int libCRC,
            out byte[] data8BppORG,
            out int width,
            out int height
            )
        {
            crc = -1;
            libCRC = -1;
            data8BppORG = null;
            width = 0;
            height = 0;

            try
            {
                using (OleDbCommand oleDbCommand = m_connection.CreateCommand())
                {
                    // index is a zero-based position among the rows with status 0 or 1, sorted by
                    // [Index], not a value of the Index column itself.
                    oleDbCommand.CommandText = "SELECT * from ProjectImages WHERE RecordStatus=1 OR RecordStatus=0 ORDER BY [Index]";

                    using (OleDbDataReader oleDbDataReader = oleDbCommand.ExecuteReader())
                    {
                        // This skips index rows. For example, index=2 skips two rows and then
                        // reads the third. A negative index skips nothing and returns the first
                        // row.
                        for (int i = 0; i < index; i++)
                        {
                            // Fewer rows than the requested position gives false, with the
                            // defaults left in place.
                            if (!oleDbDataReader.Read())
                                return false;
                        }

                        if (oleDbDataReader.Read())
                        {
                            crc = (int)oleDbDataReader["CRC"];
                            libCRC = (int)oleDbDataReader["LibCRC"];

                            // Status 0 rows return true with data8BppORG still null, so callers
                            // must check the data as well as the return value.
                            if ((int)oleDbDataReader["RecordStatus"] == 1)
                                data8BppORG = (byte[])oleDbDataReader["Data8bppORG"];

                            width = (int)oleDbDataReader["Dx"];
                            height = (int)oleDbDataReader["Dy"];

                            return true;
                        }
                    }

                    return false;
                }
            }
            catch
            {
                return false;
            }
        }
        //------------------------------------------------------
        private static string getAlterCmd(string tableName, string columnName)
        {
            // The constraint is always named PrimaryKey. columnName is inserted as passed, so
            // callers include the brackets themselves.
            return "ALTER TABLE " + tableName + " ADD CONSTRAINT PrimaryKey PRIMARY KEY ( " + columnName + " ) ";
        }
        //------------------------------------------------------
        private bool tableExists(string tableName)
        {
            System.Collections.Generic.List<string> existingTables = new System.Collections.Generic.List<string>();

            foreach (DataRow row in m_connection.GetSchema("tables").Rows)
            {
                // Column 2 of the OleDb tables schema is TABLE_NAME. List.Contains then compares
                // names case-sensitively.
                existingTables.Add(row[2].ToString());
            }

            return existingTables.Contains(tableName);            
        }
        //------------------------------------------------------
        private bool fieldExists(string tableName, string fieldName)
        {
            // The column list is filtered by name and table with a DataTable.Select expression.
            // Any match counts as present.
            if (m_connection.GetSchema("columns").Select("COLUMN_NAME='" + fieldName + "' AND TABLE_NAME='" + tableName + "'").Length == 0)
                return false;

            return true;
        }
        //------------------------------------------------------
    }
}
