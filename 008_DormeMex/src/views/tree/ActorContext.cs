/*
 * Bundles the main controller, actor holder, environment and tree that the TreeViewActorBase
 * constructor copies out, so every actor built from one context shares these objects.
 */
using Aga.Controls.Tree.NodeControls;
using DormeMex.Controls;

namespace DormeMex.views.tree {
	public class ActorContext {
		public controllers.MainController ctr;
		public TreeViewActorHolder holder;
		public Environment env;
		public Controls.TreeViewDragDrop tree;

		/// <param name="_ctr"></param>
		/// <param name="_holder"></param>
		/// <param name="_env"></param>
		/// <param name="_tree"></param>
		public ActorContext(controllers.MainController _ctr, TreeViewActorHolder _holder, Environment _env, TreeViewDragDrop _tree) {
			ctr = _ctr;
			holder = _holder;
			env = _env;
			tree = _tree;
		}
	}
}
