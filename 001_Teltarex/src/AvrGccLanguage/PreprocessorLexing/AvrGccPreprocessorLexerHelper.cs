namespace AvrGccLanguage.PreprocessorLexing
{
   
}
