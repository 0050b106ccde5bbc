/*
 * Three states with implicit numbering: Recording is 0, None is 1 and Writing is 2.
 */
namespace DazzleUI2.Demo
{
  public  enum ProgramStatus
    {
        Recording, None,Writing
    }
}
