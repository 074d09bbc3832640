using System;
using System.Windows.Forms;

namespace SyroBex.TreeModel {
  /// <summary>
  /// The tree node of one result of a job; its parent is the Job.
  /// </summary>
  public class Result : JobViewTreeNode {

    string name;
    string resultType;

    public Result(string name, string resultType) {
      this.name = name;
      this.resultType = resultType;
      Text = name;
      int image;
      if (name == "Code")
	image = JobViewControl.CODE_RESULT_IMAGE;
      else if (name == "Compiler Output")
	image = JobViewControl.COMPILER_RESULT_IMAGE;
      else if (IsBinary)
	image = JobViewControl.BINARY_RESULT_IMAGE;
      else
	image = JobViewControl.TEXT_RESULT_IMAGE;
      ImageIndex = image;
      SelectedImageIndex = image;
    }

    public string Name {
      get { return name; }
    }

    public string ResultType {
      get { return resultType; }
    }

    // Every type but "String" is shown as a binary result.
    public bool IsBinary {
      get { return resultType != "String"; }
    }

    public Job Job {
      get { return (Job)Parent; }
    }
  }
}
