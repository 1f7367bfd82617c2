#!/bin/sh
# Started by the library example: shows the folder it runs in.
echo "running in $(pwd)"
