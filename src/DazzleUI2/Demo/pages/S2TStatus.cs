/*
 * Internal enum of seven states, implicitly numbered 0 (Init) to 6 (Failed).
 */
namespace DazzleUI2.Demo.pages
{
  internal  enum S2TStatus
    {
        Init,ChangeFile,LoadingFile,Loaded, S2Ting,S2Ted,Failed
    }
}
