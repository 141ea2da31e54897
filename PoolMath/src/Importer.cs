/*
 * Reads a delimited text test log into TestLogImport objects. The first non-empty line is the
 * header: each title is reduced to lowercase letters and matched against the
 * FieldMappingDefinition list to find a TestLogImport property by reflection. Each later non-empty
 * line is split, and each mapped cell is converted to its property's type and set. A row either
 * lands in Parsed, or at its first bad cell adds one entry to Failed and is dropped.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace PoolMath
{
    public abstract class ImporterBase
    {
        public abstract Task<TestLogImportResults> Import(FieldMappingDefinition[] fieldMappingDefinitions, Stream stream);
    }

    /// <summary>
    /// Each data row that gets parsed ends up in exactly one of these lists, while blank lines and
    /// the header appear in neither.
    /// </summary>
    public class TestLogImportResults
    {
        public List<TestLogImport> Parsed { get; set; } = new List<TestLogImport>();
        public List<TestLogImportFailure> Failed { get; set; } = new List<TestLogImportFailure>();

    }

    public class TestLogImportFailure
    {

        /// <summary>
        /// Line and column are 1-based. The line count includes blank lines and the header, so it
        /// matches the line's position in the source text.
        /// </summary>
        public TestLogImportFailure(int line, int col, string prop, string value, string src)
        {
            Line = line;
            Column = col;
            Property = prop;
            Source = src;
            Value = value;
        }

        public int Line { get; set; }
        public int Column { get; set; }
        public string Property { get; set; }

        public string Source { get; set; }

        public string Value { get; set; }
        public string LocationDescription
        {
            get { return string.Format("Line: {0}, Column: {1}", Line, Column); }
        }

        public string ErrorDescription
        {
            get { return string.Format("{0} has invalid value of '{1}'", Property, Value); }
        }
    }

    public sealed class CsvImporter : ImporterBase
    {
        /// <summary>
        /// Tab is accepted alongside comma, so tab-separated files are read by the same importer.
        /// </summary>
        public char[] Delimiters { get; set; } = { ',', '\t' };
        public CsvImporter()
        {
            
        }

        public override async Task<TestLogImportResults> Import(FieldMappingDefinition[] fieldMappingDefinitions, Stream stream)
        {
            TestLogImportResults result = new TestLogImportResults();
            StringTokenizer tokenizer = new StringTokenizer(Delimiters);
            // The first non-empty line is always consumed as the header, even if none of its
            // titles match; in that case every data row parses to an empty item.
            bool foundHeader = false;
            int lineCounter = 0;
            using (var sr = new StreamReader(stream))
            {
                var mappings = new Dictionary<int, PropertyInfo>();
                while (!sr.EndOfStream)
                {
                    var line = await sr.ReadLineAsync();
                    lineCounter++;

                    if (string.IsNullOrEmpty(line))
                        continue;
                    bool rowError = false;
                    var entries = tokenizer.Tokenize(line);
                    if (!foundHeader)
                    {
                        mappings = GetMappings(fieldMappingDefinitions, entries);
                        foundHeader = true;
                        continue;
                    }

                    if (entries == null || entries.Length == 0)
                        continue;

                    var item = new TestLogImport();
                    int col = 0;
                    for (int i = 0; i < entries.Length; i++)
                    {
                        col++;
                        string entry = entries[i];
                        PropertyInfo mapping;
                        if (mappings.TryGetValue(i, out mapping))
                        {
                            var isValid = true;
                            // Empty cells leave the property at its default and are never errors.
                            if (!string.IsNullOrEmpty(entry))
                            {
                                if (mapping.PropertyType == typeof(double) || mapping.PropertyType == typeof(double?))
	                            {
		                            double doubleVal;
		                            // Numbers and dates parse with the current culture's formats.
		                            if (double.TryParse(entry, out doubleVal))
                                        mapping.SetValue(item, doubleVal);
		                            else
                                        isValid = false;
	                            }
                                else if (mapping.PropertyType == typeof(int) || mapping.PropertyType == typeof(int?))
                                {
		                            int intVal;
		                            if (int.TryParse(entry, out intVal))
                                        mapping.SetValue(item, intVal);
		                            else
                                        isValid = false;
	                            }

								else if (mapping.PropertyType == typeof(bool) || mapping.PropertyType == typeof(bool?))
                                {
		                            // Booleans never fail: yes, true, 1 or x in any letter case
		                            // set true, and any other non-empty text sets false.
		                            if (entry.Equals("yes", StringComparison.OrdinalIgnoreCase)
		                                || entry.Equals("true", StringComparison.OrdinalIgnoreCase)
		                                || entry.Equals("1", StringComparison.OrdinalIgnoreCase)
		                                || entry.Equals("x", StringComparison.OrdinalIgnoreCase))
                                        mapping.SetValue(item, true);
		                            else
                                        mapping.SetValue(item, false);

	                            }
	                            else if (mapping.PropertyType == typeof(DateTime) || mapping.PropertyType == typeof(DateTime?))
	                            {
		                            DateTime dateTimeVal;
		                            if (DateTime.TryParse(entry, out dateTimeVal))
                                        mapping.SetValue(item, dateTimeVal);
		                            else
                                        isValid = false;
	                            }
	                            else if (mapping.PropertyType == typeof(string))
									mapping.SetValue(item, entry);

                            }

                            // The first invalid cell stops the row, so at most one failure is
                            // recorded per line and later cells are not checked.
                            if (!isValid)
                            {
                                result.Failed.Add(new TestLogImportFailure(lineCounter, col, mapping.Name, entry, line));
                                rowError = true;
                                break;
                            }
                        }
                    }
                    // Unmapped columns are ignored, and cells missing at the end of a short row
                    // leave their properties unset.
                    if (!rowError)
                        result.Parsed.Add(item);
                }
            }

            return result;
        }

        private Dictionary<int, PropertyInfo> GetMappings(FieldMappingDefinition[] definitions, string[] columns)
        {
            var mappings = new Dictionary<int, PropertyInfo>();
            for (var i = 0; i < columns.Length; i++)
            {
                var col = columns[i];
                // Titles keep only letters, lowercased: Filter Pressure becomes filterpressure and
                // SWG Cell % becomes swgcell, so ColumnNames must be listed in that form to match.
                var columnName = Regex.Replace(col ?? "", @"[^a-zA-Z]+", string.Empty).ToLowerInvariant();
                // When several definitions list the same name, the first one wins. Two header
                // columns with the same title map to the same property, and the later cell
                // overwrites the earlier one.
                var fieldDef = definitions
                    .FirstOrDefault(d => d.ColumnNames.Contains(columnName));

                if (fieldDef != null)
                {
                    // A definition whose property name is not found on TestLogImport or its base
                    // types is skipped.
                    var prop = GetProperty(typeof(TestLogImport).GetTypeInfo(), fieldDef.PropertyName);
                    if (prop != null)
                        mappings.Add(i, prop);
                }
            }

            return mappings;
        }

        /// <summary>
        /// GetDeclaredProperty sees only members declared on one type, so the search walks up the
        /// base types until it finds the name or runs out of types.
        /// </summary>
        private static PropertyInfo GetProperty(TypeInfo typeInfo, string propertyName)
        {
            PropertyInfo prop = typeInfo.GetDeclaredProperty(propertyName);
            if (prop == null && typeInfo.BaseType != null)
                prop = GetProperty(typeInfo.BaseType.GetTypeInfo(), propertyName);

            return prop;
        }
    }

    public class FieldMappingDefinition
    {
        /// <summary>
        /// columnNames are compared against normalized header titles, which contain only lowercase
        /// letters.
        /// </summary>
        public FieldMappingDefinition(string propertyName, Type dataType, params string[] columnNames)
        {
            PropertyName = propertyName;
            DataType = dataType;
            ColumnNames = columnNames;
        }

        public string PropertyName { get; set; }
        public string[] ColumnNames { get; set; }

        public Type DataType { get; set; }
    }
}
